/*
 * Drives a patrolling enemy through four states each frame. Update first asks the Enemy component
 * whether the player can be seen, by line of sight or proximity, and treats a player in a safe
 * zone as unseen. It then runs the current state's logic to choose a new state, and only on a
 * change applies that state's entry actions: path target, speed, animation crossfade and audio.
 * _target is one scene transform reused as the chase destination and as a dummy stand-still
 * target. Patrol points are the children of _patrolPointsRoot, taken in child order.
 */
using UnityEngine;

[RequireComponent(typeof(Enemy))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(AIPath))]
public class BrideAI : MonoBehaviour 
{
	[SerializeField] private AudioClip 		_screamSound;
	[SerializeField] private AudioClip 		_patrollingSound;
	[SerializeField] private AnimationClip 	_walkingAnimation;
	[SerializeField] private AnimationClip 	_attackingAnimation;
	
	[SerializeField] private Transform		_target;
	[SerializeField] private Transform		_patrolPointsRoot;
	/// <summary>
	/// Index into the child-order patrol points and the start point; Start reads it directly, so it
	/// must be within the number of children.
	/// </summary>
	[SerializeField] private int			_currentPatrolPoint;
	[SerializeField] private float			_walkSpeed = 3.0f;
	[SerializeField] private float			_chaseSpeed = 7.0f;
	
	private Enemy			_enemy;
	private AIPath			_follow;
	private float			_lastScreamTime;
	private AudioSource		_audioSource;
	private EnemyState		_state;
	private Transform[]		_patrolPoints;
	
	private enum EnemyState 
	{
		Patroling,
		Chasing,
		Searching,
		InnocentCalling,
	};
	
	private void Awake()
	{
		// Collected in Awake so the array exists before Start assigns the first patrol target.
		_patrolPoints = new Transform[_patrolPointsRoot.childCount];
		
		for (int i = 0; i < _patrolPointsRoot.childCount; i++)
			_patrolPoints[i] = _patrolPointsRoot.GetChild(i);
	}
	
	private void Start () 
	{
		_enemy = GetComponent<Enemy>();		
		_follow = GetComponent<AIPath>();
		_audioSource = GetComponent<AudioSource>();
		
		//	Set first patrol point
		_follow.target = _patrolPoints[_currentPatrolPoint];
	}
	
	private void Update () 
	{
		// Logic runs when unpaused, and also while paused if the player is dead; any other pause
		// freezes the bride.
		if (!LevelController.IsPaused || LevelController.IsPlayerDead)
		{
			//	Check if target is in accessable area
			bool inAccessableArea = _enemy.IsInAccessableArea(_enemy.Target);
			//	Can player be seen?
			bool playerVisible = _enemy.CheckIfInLineOfSight(true) || _enemy.CheckIfInProximity(false);
			if (_enemy.IsPlayerInSafeZone())
				playerVisible = false;
			
			//	Cancel y-axis, use patrol points y-axis only, since this doesnt change
			Vector3 enemyTransform = new Vector3(transform.position.x, _follow.target.position.y, transform.position.z);
			
			EnemyState newState = _state;

			//	Can player be seen, otherwise were we called or player is in sleeping bag state?
			if ((playerVisible || (_enemy.InnocentCalling && inAccessableArea)) && _enemy.TargetPosition != Vector3.zero)
			{
				_target.position = _enemy.TargetPosition;
				_enemy.LastSpotted = Time.time;
			}
	
			// _state starts as Patroling, the enum's first value, and the Patroling case also
			// takes any unknown value.
			switch (_state)
			{
				case EnemyState.Patroling: default:
					
					_enemy.EnemyAnimation[_walkingAnimation.name].speed = 1;
					_follow.canMove = true;

					//	Have we arrived at the current patrol point?
					if (Vector3.Distance(enemyTransform, _patrolPoints[_currentPatrolPoint].position) < 2 || !_enemy.IsInAccessableArea(_patrolPoints[_currentPatrolPoint]))
					{
						//	Loop to next patrol point
						if (NextPatrolPoint())
						{
							//	Apply target
							_follow.target = _patrolPoints[_currentPatrolPoint];
						}
						else
						{
							//	Use dummy target
							_target.position = transform.position;
							_follow.target = _target;
						}
					}
					
					// The target is switched in the same frame as the state change, so pursuit
					// starts without waiting for entry actions.
					if (playerVisible || (_enemy.InnocentCalling && inAccessableArea))
					{
						_follow.target = _target;
						
						if (_enemy.InnocentCalling)
							newState = EnemyState.InnocentCalling;
						else
							newState = EnemyState.Chasing;
					}
					break;
				case EnemyState.Chasing:
					
					_enemy.EnemyAnimation[_attackingAnimation.name].speed = 1;
					_follow.canMove = true;
				
					//	Close enough to target and cant see player or player is in sleeping bag state...
					if ((Vector3.Distance(enemyTransform, _target.position) < 2 && !playerVisible) || _enemy.IsPlayerInSafeZone() || !_enemy.IsInAccessableArea(_target))
						newState = EnemyState.Searching;

					break;
				// Searching lasts a single frame: it stops movement on entry and then resolves
				// straight to calling, chasing or patrolling.
				case EnemyState.Searching:

					if (_enemy.InnocentCalling && inAccessableArea)
						newState = EnemyState.InnocentCalling;
					else if (playerVisible)
						newState = EnemyState.Chasing;
					else
						newState = EnemyState.Patroling;
					
					break;
				case EnemyState.InnocentCalling:
					
					_enemy.EnemyAnimation[_attackingAnimation.name].speed = 1;
					_follow.canMove = true;
				
					//	Stopped being called, search for player
					if (!_enemy.InnocentCalling)
						newState = EnemyState.Searching;

					break;
			}
		
			//	Enter new state
			if (_state != newState)
			{
				switch (newState)
				{
					case EnemyState.Patroling:						
						_follow.target = _patrolPoints[_currentPatrolPoint];

						_follow.canMove = true;
						_enemy.EnemyAnimation[_walkingAnimation.name].speed = 1;
						_enemy.EnemyAnimation[_walkingAnimation.name].wrapMode = WrapMode.PingPong;
						_enemy.EnemyAnimation.CrossFade(_walkingAnimation.name);
						
						_follow.speed = _walkSpeed;

						_audioSource.Stop();
						_audioSource.clip = _patrollingSound;
						_audioSource.Play();
						break;
					case EnemyState.Chasing: case EnemyState.InnocentCalling:
						_follow.canMove = true;

						_enemy.EnemyAnimation[_attackingAnimation.name].speed = 1;
						_enemy.EnemyAnimation[_attackingAnimation.name].wrapMode = WrapMode.PingPong;
						_enemy.EnemyAnimation.CrossFade(_attackingAnimation.name);
						
						// Screams are spaced at least 2 seconds apart in level time; entering
						// InnocentCalling is silent.
						if (newState == EnemyState.Chasing && Time.timeSinceLevelLoad - _lastScreamTime > 2.0f)
						{
							_audioSource.Stop();
							_audioSource.clip = _screamSound;
							_audioSource.Play();
							_lastScreamTime = Time.timeSinceLevelLoad;
						}
						
						_follow.speed = _chaseSpeed;
						break;
					case EnemyState.Searching:
						_follow.canMove = false;
						if (_audioSource.isPlaying)
							_audioSource.Stop();
						break;
				}
				
				_state  = newState;
			}
			
			_enemy.IsChasing = (_state == EnemyState.Chasing || _state == EnemyState.InnocentCalling);
		}
		else
		{
			// While frozen, zero animation speed holds the current pose instead of stopping the
			// clips.
			_follow.canMove = false;
			_enemy.EnemyAnimation[_walkingAnimation.name].speed = 0;
			_enemy.EnemyAnimation[_attackingAnimation.name].speed = 0;
		}
	}

	//	Helpers
	private bool NextPatrolPoint()
	{
		Pathfinding.NNConstraint nc = new Pathfinding.NNConstraint();
		nc.constrainWalkability = true;
		nc.walkable = true;		
		int senderArea = AstarPath.active.GetNearest(transform.position, nc).node.area;
		
		_currentPatrolPoint++;
		if (_currentPatrolPoint >= _patrolPoints.Length)
			_currentPatrolPoint = 0;
		
		int iterations = 0;
		
		while(AstarPath.active.GetNearest(_patrolPoints[_currentPatrolPoint].transform.position).node.area != senderArea && iterations < _patrolPoints.Length)
		{
			_currentPatrolPoint++;
			if (_currentPatrolPoint >= _patrolPoints.Length)
				_currentPatrolPoint = 0;
			
			iterations++;
		}
				
		return (iterations < _patrolPoints.Length);
	}
}
