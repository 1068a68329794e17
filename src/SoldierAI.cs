/*
 * Drives a patrolling soldier enemy as a four-state machine built on Enemy, AIPath and
 * AudioSource. Each Update decides whether the player is seen, moves _target to the last known
 * position, runs the current state's per-frame logic to choose the next state, and on a change
 * runs that state's entry actions for animation, speed and sound. The patrol route is the children
 * of _patrolPointsRoot, visited in order, skipping points in a different graph area from the
 * soldier. While the level is paused and the player is alive, the soldier freezes.
 */
using UnityEngine;
using Pathfinding;

[RequireComponent(typeof(Enemy))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(AIPath))]
public class SoldierAI : MonoBehaviour
{
	private enum EnemyState
	{
		Patroling,
		Chasing,
		Searching,
		InnocentCalling
	}
	
	[SerializeField]
	private float _walkSpeed = 3.0f;
	
	[SerializeField]
	private float _chaseSpeed = 8.0f;
	
	[SerializeField]
	private AudioClip _haltSound;
	
	[SerializeField]
	private AudioClip _lookingSound;
	
	[SerializeField]
	private AudioClip _marchingSound;
	
	[SerializeField]
	private AudioClip _runningSound;
	
	[SerializeField]
	private Collider[] _territories;
	
	[SerializeField]
	private Transform _patrolPointsRoot;
	
	[SerializeField]
	private Transform _target;
	
	private int _currentPatrolPoint;
	private Enemy _enemy;
	private AIPath _follow;
	private AudioSource _audioSource;
	
	private Transform[] _patrolPoints;
	
	private EnemyState _state;
	
	private void Awake()
	{
		_enemy = GetComponent<Enemy>();
		_follow = GetComponent<AIPath>();
		_audioSource = GetComponent<AudioSource>();
		
		// The direct children of the root, in hierarchy order, form the patrol route.
		_patrolPoints = new Transform[_patrolPointsRoot.childCount];
		
		for(int i = 0; i<_patrolPointsRoot.childCount; i++)
		{
			_patrolPoints[i] = _patrolPointsRoot.GetChild(i);
		}
	}
	
	private void Start()
	{
		_currentPatrolPoint = GetNearestPatrolPointIndex();
		_follow.target = _patrolPoints[_currentPatrolPoint];
		_enemy.EnemyAnimation["Marching"].speed = 0.7f;
	}
	
	private void Update()
	{
		// The AI keeps running during a pause if the player is dead.
		if(!LevelController.IsPaused || LevelController.IsPlayerDead)
		{
			bool isInAccessableArea = _enemy.IsInAccessableArea(_enemy.Target);
			_enemy.IsInTerritory = IsInTerritory(_enemy.TargetPosition);
			
			// Sight comes from line of sight or proximity, but counts only when the target is
			// inside one of this soldier's territories and not in a safe zone.
			bool seesPlayer = _enemy.CheckIfInLineOfSight(true) || _enemy.CheckIfInProximity(false);
			
			if(!_enemy.IsInTerritory || _enemy.IsPlayerInSafeZone())
			{
				seesPlayer = false;
			}
			
			Vector3 pos = transform.position;
			EnemyState newState = _state;
			
			if(seesPlayer || (_enemy.InnocentCalling && isInAccessableArea))
			{
				// A zero TargetPosition is treated as no known position, so _target keeps its last
				// value.
				if(_enemy.TargetPosition != Vector3.zero)
				{
					_target.position = _enemy.TargetPosition;
					_enemy.LastSpotted = Time.time;
				}
			}
			
			// This switch holds each state's per-frame logic and picks newState; the second switch
			// runs entry actions once, when the state changes.
			switch(_state)
			{
				default:
					case EnemyState.Patroling:
					
					_follow.canMove = true;
					_enemy.EnemyAnimation["Marching"].speed = 0.7f;
					
					if(!_audioSource.isPlaying)
					{
						_audioSource.pitch = Random.Range(0.9f, 1.1f);
						_audioSource.Play();
					}
					
					// A point counts as reached within 2 units; a point outside the accessible
					// area is skipped at once.
					if(Vector3.Distance(pos, _patrolPoints[_currentPatrolPoint].position) < 2 || !_enemy.IsInAccessableArea(_patrolPoints[_currentPatrolPoint]))
					{
						if(NextPatrolPoint())
						{
							_follow.target = _patrolPoints[_currentPatrolPoint];
						}
						else
						{
							// With no reachable patrol point, the soldier targets its own position
							// and stays where it is.
							_target.position = transform.position;
							_follow.target = _target;
						}
					}
					
					if(seesPlayer || (_enemy.InnocentCalling && isInAccessableArea))
					{	
						_follow.target = _target;
						newState = _enemy.InnocentCalling ? EnemyState.InnocentCalling : EnemyState.Chasing;
					}
					
					break;
				
				case EnemyState.Chasing:
					
					_follow.canMove = true;
					_enemy.EnemyAnimation["Marching"].speed = 0.9f;
					
					if(!_audioSource.isPlaying)
					{
						_audioSource.Play();
					}
					
					float distanceToPlayer = Vector3.Distance(pos, _target.position);
				
					// Within 2.5 units of the last known position without sight, or once the
					// player is in a safe zone, the soldier stops to look around.
					if((distanceToPlayer < 2.5f && !seesPlayer) || _enemy.IsPlayerInSafeZone())
					{
						newState = EnemyState.Searching;
					}
					
					break;
				
				case EnemyState.Searching:
					
					_follow.canMove = false;
					_enemy.EnemyAnimation["Idle"].speed = 1.0f;
					
					if(_enemy.InnocentCalling)
					{
						newState = EnemyState.InnocentCalling;
					}
					else if(seesPlayer)
					{
						newState = EnemyState.Chasing;
					}
					else if(!_enemy.EnemyAnimation.isPlaying)
					{
						newState = EnemyState.Patroling;
					}
					
					break;
				
				case EnemyState.InnocentCalling:
					
					_follow.canMove = true;
					_enemy.EnemyAnimation["Marching"].speed = 0.9f;
					
					_audioSource.clip = _runningSound;
					
					if(!_audioSource.isPlaying)
					{
						_audioSource.Play();
					}
					
					if(!_enemy.InnocentCalling)
					{
						newState = EnemyState.Searching;
					}
					
					break;
			}
			
			if(_state != newState)
			{
				switch(newState)
				{
					case EnemyState.Patroling:
						
						_follow.canMove = true;
						_enemy.EnemyAnimation["Marching"].speed = 0.7f;
						_enemy.EnemyAnimation["Marching"].wrapMode = WrapMode.Loop;
						_enemy.EnemyAnimation.CrossFade("Marching");
						
						_currentPatrolPoint = GetNearestPatrolPointIndex();
						_follow.target = _patrolPoints[_currentPatrolPoint];
						_follow.speed = _walkSpeed;
						
						_audioSource.clip = _marchingSound;
						
						if(!_audioSource.isPlaying)
						{
							_audioSource.Play();
						}
						
						break;
					
					case EnemyState.Chasing:
					case EnemyState.InnocentCalling:
						
						_follow.canMove = true;
						_enemy.EnemyAnimation["Marching"].speed = 0.9f;
						_enemy.EnemyAnimation["Marching"].wrapMode = WrapMode.Loop;
						_enemy.EnemyAnimation.CrossFade("Marching");
						
						_audioSource.clip = _runningSound;
						
						if(!_audioSource.isPlaying)
						{
							_audioSource.Play();
						}
						
						// Only a chase starts with the halt shout; answering an innocent's call
						// does not.
						if(newState != EnemyState.InnocentCalling)
						{
							_audioSource.pitch = 1.0f;
							_audioSource.PlayOneShot(_haltSound);
						}
						
						_follow.speed = _chaseSpeed;
						
						break;
					
					case EnemyState.Searching:
						
						_follow.canMove = false;
						_enemy.EnemyAnimation["Idle"].speed = 1.0f;
						_enemy.EnemyAnimation["Idle"].wrapMode = WrapMode.Once;
						_enemy.EnemyAnimation.CrossFade("Idle");
						
						if(_audioSource.isPlaying)
						{
							_audioSource.Stop();
						}
						
						_audioSource.pitch = 1.0f;
						_audioSource.PlayOneShot(_lookingSound);
						
						break;
				}
				
				_state = newState;
			}
			
			// Innocent calls count as chasing for other components too.
			_enemy.IsChasing = (_state == EnemyState.Chasing || _state == EnemyState.InnocentCalling);
		}
		else
		{
			_follow.canMove = false;
			_enemy.EnemyAnimation["Idle"].speed = 0.0f;
			_enemy.EnemyAnimation["Marching"].speed = 0.0f;
			if(_audioSource.isPlaying)
			{
				_audioSource.Stop();
			}
		}
	}
	
	private bool IsInTerritory(Vector3 position)
	{
		// Tests each collider's axis-aligned bounds, not its exact shape. With no territories, the
		// soldier never sees the player.
		foreach(Collider territory in _territories)
		{
			if(territory.bounds.Contains(position))
			{
				return true;
			}
		}
		
		return false;
	}
	
	private bool NextPatrolPoint()
	{
		NNConstraint constraint = new NNConstraint();
		constraint.constrainWalkability = true;
		constraint.walkable = true;
		// The graph area of the nearest walkable node to the soldier; patrol points whose nearest
		// node has a different area are treated as unreachable.
		int area = AstarPath.active.GetNearest(transform.position, constraint).node.area;
		
		_currentPatrolPoint++;
		
		// Wraps around: with 4 points, index 3 advances to 0.
		if(_currentPatrolPoint >= _patrolPoints.Length)
		{
			_currentPatrolPoint = 0;
		}
		
		int count = 0;
		
		// Skips unreachable points one at a time and returns false once every point has been
		// tried.
		while(AstarPath.active.GetNearest(_patrolPoints[_currentPatrolPoint].transform.position).node.area != area && count < _patrolPoints.Length)
		{
			_currentPatrolPoint++;

			if(_currentPatrolPoint >= _patrolPoints.Length)
			{
				_currentPatrolPoint = 0;
			}
			
			count++;
			
			// All patrol points are outside the accessable _area
			if(count >= _patrolPoints.Length)
			{
				return false;
			}
		}
		
		return true;
	}
	
	private int GetNearestPatrolPointIndex()
	{
		// Returns the current index when there are no points; when two distances are equal, the
		// lower index wins.
		int result = _currentPatrolPoint;
		
		float distance = float.MaxValue;
		
		for(int i = 0; i<_patrolPoints.Length; i++)
		{
			float d = Vector3.Distance(transform.position, _patrolPoints[i].position);
			
			if(d < distance)
			{
				distance = d;
				result = i;
			}
		}
		
		return result;
	}
}
