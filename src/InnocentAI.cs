/*
 * A non-hostile character that backs away from the player and raises an alarm, which
 * EnemyController relays to every enemy. Start caches components and takes the first pathfinding
 * graph as a grid. Each unpaused frame, a nearby player makes it step to the adjacent grid node
 * farthest from the player. Seeing the player within calling distance starts a looping scream and
 * sets the calling flag on all enemies. Seeing the player from farther away only plays a scared
 * loop. Losing sight clears the call and switches to whimpering. Its IsChasing mirrors the call,
 * so the controller's chase count includes it.
 */
using Pathfinding;
using Pathfinding.Nodes;
using UnityEngine;

[RequireComponent(typeof(AIPath))]
[RequireComponent(typeof(Enemy))]
public class InnocentAI : MonoBehaviour {

  private Enemy _enemy;
  private GridGraph _graph;
  private AIPath _follow;
  private bool _innocentCalling;
  private AudioSource _audioSource;
  private NNConstraint _walkableContraint;
  private int _area;
  private AstarPath _pathFinder;
  private EnemyController _enemyController;

  [SerializeField] private Transform _target;
  [SerializeField] private AudioClip _whimperingSound;
  [SerializeField] private AudioClip _scaredSound;
  [SerializeField] private AudioClip _screamingSound;
  [SerializeField] private AnimationClip _idleAnimation;
  [SerializeField] private AnimationClip _backingAwayAnimation;
  [SerializeField] private bool _ignoreArea;
  /// <summary>
  /// Tracks which loop sound is playing, so each clip is started once rather than restarted every
  /// frame.
  /// </summary>
  private State _state;
  private float _callingDistance;
  
  void Start() {
    _enemy = transform.GetComponent<Enemy>();
    _follow = transform.GetComponent<AIPath>();
    _audioSource = transform.GetComponent<AudioSource>();
    _pathFinder = GameObject.FindGameObjectWithTag("Pathfinding").GetComponent<AstarPath>();
    _enemyController = GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>();

    // The cast assumes a grid graph. Any other graph type makes it throw InvalidCastException.
    if (_pathFinder != null && _pathFinder.graphs.Length > 0) {
      _graph = (GridGraph)_pathFinder.graphs[0];
    } else {
      Debug.LogError("No graph found");
    }

    _walkableContraint = new NNConstraint();
    _walkableContraint.constrainWalkability = true;
    _walkableContraint.walkable = true;

    // With _ignoreArea set, the area stays at its default until GetBehindPosition first assigns
    // it.
    if (!_ignoreArea) {
      _area = GetNearestWalkableNode(transform.position).area;
    }

    // For example, a view distance of 10 gives 7. Between 7 and 10 the character is only scared.
    _callingDistance = _enemy.ViewDistance - 3f;
  }
  
  
  void Update() {
    // Also runs while paused if the player is dead.
    if (!LevelController.IsPaused || LevelController.IsPlayerDead) {
      if (_enemy.CheckIfInProximity(true)) {
        _follow.canMove = true;
        _target.position = GetBehindPosition();
        // The backing-away clip plays at speed 1 while moving and 0 while still, so it holds a
        // pose instead of switching clips.
        _enemy.EnemyAnimation[_backingAwayAnimation.name].speed = 1f;
        _enemy.EnemyAnimation[_backingAwayAnimation.name].wrapMode = WrapMode.PingPong;
        _enemy.EnemyAnimation.CrossFade(_backingAwayAnimation.name);
      } else {
        _follow.canMove = false;
        _enemy.EnemyAnimation[_backingAwayAnimation.name].speed = 0f;
        _enemy.EnemyAnimation[_backingAwayAnimation.name].wrapMode = WrapMode.PingPong;
        _enemy.EnemyAnimation.CrossFade(_backingAwayAnimation.name);
      }

      if (_enemy.CheckIfInLineOfSight(!_ignoreArea) && !_enemy.IsPlayerInSafeZone()) {
        if (Vector3.Distance(transform.position, _enemy.TargetPosition) <= _callingDistance) {
          // Refreshed every frame in range, which keeps it inside EnemyController's two-second
          // chase window.
          _enemy.LastSpotted = Time.time;

          if (!_innocentCalling) {
            _state = State.Calling;
            _enemyController.InnocentCalling(true, _area);
            _innocentCalling = true;
            _audioSource.clip = _screamingSound;
            _audioSource.loop = true;
            _audioSource.Play();
          }
        } else if(_state != State.Scared && _state != State.Calling) {
          _audioSource.clip = _scaredSound;
          _audioSource.loop = true;
          _audioSource.Play();
          _state = State.Scared;
        }
      } else {
        // Only a Scared or Calling state is left here, so the whimper starts once and Idle frames
        // skip this block.
        if (_state == State.Scared || _state == State.Calling) {
          _enemyController.InnocentCalling(false, _area);
          _innocentCalling = false;
          _audioSource.clip = _whimperingSound;
          _audioSource.loop = true;
          _audioSource.Play();
          _state = State.Idle;
        }

        _enemy.EnemyAnimation[_idleAnimation.name].speed = 1f;
        _enemy.EnemyAnimation[_idleAnimation.name].wrapMode = WrapMode.PingPong;
        _enemy.EnemyAnimation.CrossFade(_idleAnimation.name);
      }

      _enemy.IsChasing = _innocentCalling;
    } else {
      // Pausing ends any call, so ghosts are not left chasing a stale alarm.
      _state = State.Idle;
      _follow.canMove = false;
      _enemy.EnemyAnimation[_idleAnimation.name].speed = 0f;
      _enemy.EnemyAnimation[_backingAwayAnimation.name].speed = 0f;

      if (_innocentCalling) {
        _enemyController.InnocentCalling(false, _area);
        _innocentCalling = false;
        _audioSource.clip = _whimperingSound;
        _audioSource.loop = true;
        _audioSource.Play();
      }
    }
  }
  
  /// <summary>
  /// Checks the first four connections of the nearest walkable node and keeps the neighbour
  /// farthest from the player. For example, if the current node is 4 from the player and its
  /// neighbours are 3, 5 and 4.5, it picks the one at 5. If no neighbour beats the current node's
  /// distance, it returns the character's own position and stays put.
  /// </summary>
  private Vector3 GetBehindPosition()
  {
    Vector3 position = transform.position;
    
    if (_graph != null && _target != null) {
      int[] neighbourOffsets = _graph.neighbourOffsets;
      GridNode nearestNode = (GridNode)GetNearestWalkableNode (position);
      _area = nearestNode.area;
      
      float distance = 0f;
      
      for (int i=0;i<4;i++) {
        if (nearestNode.GetConnection(i)) {
          Node neighbour = _graph.nodes[nearestNode.GetIndex() + neighbourOffsets[i]];
          
          float currentDistance = Vector3.Distance((Vector3)neighbour.position, _enemy.TargetPosition);
          if (currentDistance > distance) {
            distance = currentDistance;
            position = (Vector3)neighbour.position;
          }
        }
      }
      
      Debug.DrawLine((Vector3)nearestNode.position, position);
      
      if (Vector3.Distance((Vector3)nearestNode.position, _enemy.TargetPosition) >= distance) {
        position = transform.position;
      }
    }
    
    return position;
  }
  
  /// <summary>
  /// Needs _graph from Start; the constraint makes only walkable nodes qualify.
  /// </summary>
  private Node GetNearestWalkableNode(Vector3 position) {
    return _graph.GetNearestForce(position, _walkableContraint).node;
  }
  
  private enum State {
    Idle,
    Scared,
    Calling
  }
}
