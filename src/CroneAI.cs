/*
 * Chases the player only while it is outside a safe zone, reachable, and either seen through the
 * shared EnemyController or close by. When those fail, it keeps moving until _minimumFollowTime
 * has passed since the last sighting, then idles.
 */
using UnityEngine;

[RequireComponent(typeof(Enemy))]
[RequireComponent(typeof(AIPath))]
public class CroneAI : MonoBehaviour 
{
	[SerializeField] private Transform		_target;
	[SerializeField] private float 			_minimumFollowTime = 3.0f;
	[SerializeField] private AnimationClip 	_idleAnimation;
	[SerializeField] private AnimationClip 	_attackingAnimation;

	private EnemyController _enemyController;
	private AIPath			_follow;
	private Enemy			_enemy;

	private void Start ()
	{
		_enemyController = GameObject.FindGameObjectWithTag("EnemyController").GetComponent<EnemyController>();
		_follow = GetComponent<AIPath>();
		_enemy = GetComponent<Enemy>();
		
		_follow.target = _target;
	}
	
	private void Update ()
	{
		if (!LevelController.IsPaused || LevelController.IsPlayerDead)
		{
			if (!_enemy.IsPlayerInSafeZone() && _enemy.IsInAccessableArea(_enemy.Target) && (_enemyController.IsPlayerVisible || _enemy.CheckIfInProximity(false)))
			{
				//	Update target
				if (_enemyController.LastSightedPosition != Vector3.zero && _enemyController.LastSightedPosition != _target.position)
					_target.position = _enemyController.LastSightedPosition;
				
				_enemy.LastSpotted = Time.time;
				
				//Set state to actively chasing
				_follow.canMove = true;
				_enemy.EnemyAnimation[_attackingAnimation.name].speed = 4;
				_enemy.EnemyAnimation.CrossFade(_attackingAnimation.name);
			}
			else if (Time.time > _enemy.LastSpotted + _minimumFollowTime)
			{
				_follow.canMove = false;
				
				//Idle
				_enemy.EnemyAnimation[_idleAnimation.name].speed = 1;
				_enemy.EnemyAnimation.CrossFade(_idleAnimation.name);
			}
			
			// Chasing is reported exactly when movement is enabled, including during the grace
			// period.
			_enemy.IsChasing = _follow.canMove;
		}
		else
		{
			_follow.canMove = false;
			_enemy.EnemyAnimation[_idleAnimation.name].speed = 0;
			_enemy.EnemyAnimation[_attackingAnimation.name].speed = 0;
		}
	}
}
