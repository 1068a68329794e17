/*
 * Kills the player when this trigger touches an enemy or monster collider or a DeadZone, unless
 * invincibility is on or this object stands in a safe zone. The death itself is handed to
 * LevelController.Died.
 */
using UnityEngine;

public class TheBadTouch : MonoBehaviour
{
	[SerializeField]
	private AudioClip _deathSound;
	
	[SerializeField]
	private Transform _ragDoll;
	
	[SerializeField]
	private Transform _deathCamera;
	
	private LevelController _level;
	
	[SerializeField]
	private Transform _lantern;
	
	[SerializeField]
	private Transform[] _hitPoints;
	
	public Transform[] HitPoints
	{
		get { return _hitPoints; }
	}
	
	private void Start()
	{
		_level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		if(!GameController.Invincible)
		{
			if(!LevelController.IsPositionInSafeZone(transform.position))
			{
				if(collider.enabled)
				{
					// && binds tighter than ||, so a DeadZone tag matches even when the collider
					// has no parent.
					if(collider.transform.parent != null && (collider.transform.parent.tag == "Enemy" || collider.transform.parent.tag == "Monster") || collider.transform.tag == "DeadZone")
					{
						_level.Died(transform, collider.transform, _lantern, _ragDoll, _deathSound, _deathCamera);
					}
				}
			}
		}
	}
}
