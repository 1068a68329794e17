/*
 * A ghost state machine that drives an AIPath toward a shared target transform. Each unpaused
 * frame it decides whether the player counts as seen, by sight or proximity, cancelled by a safe
 * zone or an inaccessible area. It snaps the target to the player when the player is seen or an
 * innocent is calling. It then runs the current state's checks to pick a next state, and applies
 * entry changes only when the state actually changes. Patrol points are random walkable points
 * near an anchor, and LimitDistance trims each one to a path-node budget through an asynchronous
 * path request.
 */
using UnityEngine;
using Pathfinding;

[RequireComponent(typeof(Enemy))]
[RequireComponent(typeof(AIPath))]
public class LostSoulAI : MonoBehaviour {
  [SerializeField] private AnimationClip _idleAnimation;
  [SerializeField] private AnimationClip _attackAnimation;
  [SerializeField] private Transform _target;
  [SerializeField] private Transform _anchor;
  [SerializeField] private bool _startAsleep;
  /// <summary>
  /// Cap on patrol path length in nodes. With 10, the target moves to the tenth node, at index 9.
  /// </summary>
  [SerializeField] private int _maxNodesDistance = 10;
  [SerializeField] private float _walkSpeed = 3f;
  [SerializeField] private float _chaseSpeed = 5f;
  private Enemy _enemy;
  private AIPath _follow;
  private EnemyState _state;

  void Start() {
    _enemy = GetComponent<Enemy>();
    _follow = GetComponent<AIPath>();
    _follow.target = _target;

    if (_startAsleep)
      _state = EnemyState.Asleep;
    else
      _state = EnemyState.Patroling;
  }

  /// <summary>
  /// Runs when the request from LimitDistance completes. A 15-node path moves the target to node
  /// index 9, while a path of exactly 10 nodes is left unchanged.
  /// </summary>
  private void PathUpdated(Path p) {
    if (p != null && p.path != null && p.path.Length > _maxNodesDistance) {
      _target.position = (Vector3)p.path[_maxNodesDistance - 1].position;
    }
  }
  
  private enum EnemyState {
    Asleep,
    Patroling,
    Chasing,
    InnocentCalling
  }

  void Update() {
    if (!LevelController.IsPaused || LevelController.IsPlayerDead) {
      bool isInAccessableArea = _enemy.IsInAccessableArea(_enemy.Target);
      bool sees = _enemy.CheckIfInLineOfSight(true) || _enemy.CheckIfInProximity(false);
    
      if (_enemy.IsPlayerInSafeZone() || !isInAccessableArea) {
        sees = false;
      }
      
      // Uses the target's height, so the two-unit arrival tests below ignore vertical difference.
      Vector3 flatPosition = new Vector3(transform.position.x, _target.position.y, transform.position.z);
      EnemyState targetState = _state;
      
      // Done before the switch, so every state sees the updated target this frame.
      if (sees || (_enemy.InnocentCalling && isInAccessableArea)) {
        _enemy.LastSpotted = Time.time;
        _target.position = _enemy.TargetPosition;
      }
      
      switch(_state) {
      case EnemyState.Patroling:
        _enemy.EnemyAnimation[_idleAnimation.name].speed = 1f;
        
        _follow.canMove = true;
        
        // On arrival, or when the target is unreachable, a new random patrol point is chosen near
        // the anchor.
        if (Vector3.Distance(flatPosition, _target.position) < 2f || !_enemy.IsInAccessableArea(_target)) {
          _target.position = LevelController.GetRandomWalkablePointInMaxDistance(transform.position, _anchor, _maxNodesDistance);
          LimitDistance();
        }
        
        if (sees || (_enemy.InnocentCalling && isInAccessableArea)) {
          _follow.target = _target;
          // A call takes priority over chasing when both apply.
          if (_enemy.InnocentCalling) {
            targetState = EnemyState.InnocentCalling;
          } else {
            targetState = EnemyState.Chasing;
          }
        }
        break;
      case EnemyState.Chasing:
        _enemy.EnemyAnimation[_attackAnimation.name].speed = 1f;

        _follow.canMove = true;
        
        // While the player is still seen, the target keeps moving onto the player, so arrival
        // alone cannot end the chase.
        if ((Vector3.Distance(flatPosition, _target.position) < 2f && !sees) || _enemy.IsPlayerInSafeZone() || !_enemy.IsInAccessableArea(_target)) {
          targetState = EnemyState.Patroling;
        }
        break;
      case EnemyState.InnocentCalling:
        _enemy.EnemyAnimation[_attackAnimation.name].speed = 1f;

        _follow.canMove = true;
        
        // Ends only when the call clears, whatever the ghost sees.
        if (!_enemy.InnocentCalling) {
          targetState = EnemyState.Patroling;
        }
        break;
      // Asleep is only ever entered from Start; once woken, a ghost never returns to it.
      case EnemyState.Asleep:
      default:
        _enemy.EnemyAnimation[_idleAnimation.name].speed = 1f;

        _follow.canMove = false;

        if (sees || (_enemy.InnocentCalling && isInAccessableArea)) {
          _follow.target = _target;
          if (_enemy.InnocentCalling) {
            targetState = EnemyState.InnocentCalling;
          } else {
            targetState = EnemyState.Chasing;
          }
        }
        break;
      }

      if (_state != targetState) {
        switch (targetState) {
        case EnemyState.Patroling:
          // Re-anchoring here centres the new patrol where the chase ended.
          _anchor.position = transform.position;
          _follow.canMove = true;
          _enemy.EnemyAnimation[_idleAnimation.name].speed = 1f;
          _enemy.EnemyAnimation[_idleAnimation.name].wrapMode = WrapMode.PingPong;
          _enemy.EnemyAnimation.CrossFade(_idleAnimation.name);
          _target.position = LevelController.GetRandomWalkablePointInMaxDistance(transform.position, _anchor, _maxNodesDistance);
          LimitDistance();
          _follow.speed = _walkSpeed;
          break;
        case EnemyState.InnocentCalling:
        case EnemyState.Chasing:
          _follow.canMove = true;
          _enemy.EnemyAnimation[_attackAnimation.name].speed = 1f;
          _enemy.EnemyAnimation[_attackAnimation.name].wrapMode = WrapMode.PingPong;
          _enemy.EnemyAnimation.CrossFade(_attackAnimation.name);
          _follow.speed = _chaseSpeed;

          break;
        }

        _state = targetState;
      }

      // Read by EnemyController to count chasing ghosts for the chase noises.
      _enemy.IsChasing = _state == EnemyState.Chasing || _state == EnemyState.InnocentCalling;
    } else {
      _follow.canMove = false;
      _enemy.EnemyAnimation[_attackAnimation.name].speed = 0f;
      _enemy.EnemyAnimation[_idleAnimation.name].speed = 0f;
    }
  }
  
  /// <summary>
  /// Path from anchor to the current target; PathUpdated may pull the target closer once the path
  /// arrives.
  /// </summary>
  private void LimitDistance() {
    Path path = new Path(_anchor.position, _target.position, PathUpdated);
    AstarPath.StartPath(path);
  }
}
