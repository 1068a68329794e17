/*
 * Perception shared by the enemy AI scripts. Update keeps looking for the tagged Player until one
 * exists, and until then every check returns false. The proximity and line-of-sight checks also
 * record the player's position in EnemyController.LastSightedPosition when they succeed, so
 * calling them has that side effect.
 */
using UnityEngine;

public class Enemy : MonoBehaviour 
{
	[SerializeField] private Animation  _animation;
	[SerializeField] private float 		_viewDistance = 20.0f;
	/// <summary>
	/// Compared against the angle between forward and the direction to the player, so 90 allows a
	/// 180-degree cone in total.
	/// </summary>
	[SerializeField] private float 		_fieldOfView = 90.0f;
	[SerializeField] private float 		_eyeHeight = 2;
	[SerializeField] private float 		_proximity = 5;
	
	private int    				_ignoreMask;
	private bool				_isInLineOfSight;
	private bool 				_innocentCalling = false;
	private Transform 			_target;
	private Transform[] 		_targetHitPoints;
	private DiggyController		_targetController;
	private EnemyController		_enemyController;
	private bool 				_chasing = false;
	private bool 				_isInTerritory = true;
	private float				_maxDistance;
	private CharacterController _characterController;
	private float				_lastSpotted;

	public bool IsInTerritory
	{
		get { return _isInTerritory; }
		set { _isInTerritory = value; }
	}
	
	public bool IsChasing
	{
		get { return _chasing; }
		set { _chasing = value; }
	}
	
	public float LastSpotted
	{
		get { return _lastSpotted; }
		set { _lastSpotted = value; }
	}
	
	public bool IsMoving 
	{ 
		// Relies on a CharacterController on this object, which Start looks up.
		get { return _characterController.velocity.magnitude > 0.0f; }
	}
	
	public Transform Target 
	{ 
		get { return _target; }
	}
	
	public Animation EnemyAnimation
	{
		get { return _animation; }
	}
	
	public float ViewDistance
	{
		get { return _viewDistance; }
	}
	
	public Vector3 TargetPosition 
	{ 
		get 
		{
			// Vector3.zero stands for "no player"; callers test for it.
			if (_target != null)
				return _target.position;
			else
				return Vector3.zero;
		}
	}
		
	public bool IsInLineOfSight
	{
		get { return _isInLineOfSight; }
	}
	
	public bool InnocentCalling
	{ 
		get { return _innocentCalling; }
		set { _innocentCalling = value; }
	}	
	
	private void Start () 
	{
		_enemyController = GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>();
		_characterController = transform.GetComponent<CharacterController>();
		
		int ragdoll = 1 << 17;
		int ignorePathfinding = 1 << 12;
		int innocent = 1 << 13;
		int enemyHit = 1 << 15;
		int characterController = 1 << 2;
		int trap = 1 << 21;
		
		// The six named layers are combined and then inverted, so linecasts hit every layer except
		// ragdoll, pathfinding-ignored, innocent, enemy-hit, trap and character-controller
		// objects.
		_ignoreMask = ragdoll | ignorePathfinding | innocent | enemyHit | trap | characterController;
		_ignoreMask = ~_ignoreMask;
	}
	
	private void Update () 
	{
		// Searched again every frame until a player exists, which also picks up a player spawned
		// after this enemy.
		if (_target == null)
		{	
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
			{
				_target = player.transform;
				_targetHitPoints = player.GetComponent<TheBadTouch>().HitPoints;
				_targetController = player.GetComponent<DiggyController>();	
			}
		}
	}
	
	public bool CheckIfInProximity (bool ignoreMovement)
	{
		if (_target != null)
		{
			// Unless ignoreMovement is set, only a player who is moving and not crouching is
			// noticed within _proximity.
			if (ignoreMovement || (_targetController.IsMoving && !_targetController.IsCrouching))
			{
				if (Vector3.Distance(transform.position, _target.position) <= _proximity)
				{
					_enemyController.LastSightedPosition = _target.position;		
					return true;
				}
			}
		}
		
		return false;
	}
	
	public bool CheckIfInLineOfSight (bool accessableAreaCheck)
	{
		if (_target != null)
		{
			if (Vector3.Distance(transform.position, _target.position) < _viewDistance)
			{
				if (Vector3.Angle(_target.position - transform.position, transform.forward) <= _fieldOfView)
				{
					if (_isInTerritory)
					{
						// A hit point counts as seen when the linecast from eye height hits
						// nothing or hits the player's own transform; the first clear point ends
						// the search with true. The red and blue lines appear only in the editor
						// view.
						if (!accessableAreaCheck || IsInAccessableArea(_target))
						{
							Vector3 ePos = new Vector3(transform.position.x, transform.position.y + _eyeHeight, transform.position.z);
							
							RaycastHit hit;
							
							foreach (Transform hitPoint in _targetHitPoints)
							{							
								//	See if our ray hit the target
								if (Physics.Linecast(ePos, hitPoint.position, out hit, _ignoreMask) && hit.collider.transform != _target)
								{
									Debug.DrawLine(ePos, hitPoint.position, Color.red);
								}
								else
								{
									Debug.DrawLine(ePos, hitPoint.position, Color.blue);
									_isInLineOfSight = true;
									_enemyController.LastSightedPosition = _target.position;
									return true;
								}
							}
						}
					}
				}
			}
		}
		
		_isInLineOfSight = false;
		return false;
	}
	
	public bool IsPlayerInSafeZone()
	{
		if (_target != null)
		{
			return LevelController.IsPositionInSafeZone(_target.position);
		}
		
		return false;
	}
	
	/// <summary>
	/// Reachability means both nearest walkable nodes share a graph area; it is false without an
	/// active pathfinder or a target.
	/// </summary>
	public bool IsInAccessableArea(Transform target)
	{
		if (AstarPath.active != null && target != null)
		{
			Pathfinding.NNConstraint nc = new Pathfinding.NNConstraint();
			nc.constrainWalkability = true;
			nc.walkable = true;
			Pathfinding.Node targetNode = AstarPath.active.GetNearest(target.position, nc).node;
			Pathfinding.Node senderNode = AstarPath.active.GetNearest(transform.position, nc).node;
			return senderNode.area == targetNode.area;
		}
		
		return false;
	}
}
