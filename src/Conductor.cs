/*
 * Drives a digging spot: while it is being dug it runs the bobbing, particles and sound, and it
 * listens for strike events from its lightning bolt's parent. When a strike starts, the lightning
 * target is still active and the boss monster is within range, the bolt is aimed at the monster,
 * the boss gains a life and an attacking monster is made to recharge. When the strike ends, the
 * bolt stops and the boss's recharging flag is cleared. CompletedDigging hides the lightning
 * target, which stops any further charging.
 */
using System;
using UnityEngine;

public class Conductor : MonoBehaviour
{
	[SerializeField] private EnemyController _enemyController;
	[SerializeField] private Bob _bobbingScript;
	[SerializeField] private ParticleSystem _particleSystem;
	[SerializeField] private Transform _lightningTarget;
	[SerializeField] private LightningBolt _lightningBolt;
	[SerializeField] private Collider _area;
	[SerializeField] private float _range;
	private AudioSource _audioSource;
	
	// Use this for initialization
	void Start ()
	{
		// Fetched in Start, so Digging or StopDigging called before Start skip the sound through
		// the null checks.
		_audioSource = transform.GetComponent<AudioSource>();
		_lightningBolt.Parent.StartingStriking += ChargeMonster;
		_lightningBolt.Parent.FinishedStriking += StopLightning;
	}
	
	void Awake () {	}
	
	void ChargeMonster ()
	{
		// Distance is measured from this object to the monster; with a range of 10, a monster 12
		// units away gets no charge.
		if (_lightningTarget.gameObject.activeSelf &&
		    _enemyController.BossController.Monster != null &&
		    Vector3.Distance(transform.position, _enemyController.BossController.Monster.position) <= _range)
		{
	
			_lightningBolt.targets[0] = _enemyController.BossController.Monster;
			_lightningBolt.Begin ();
			_enemyController.BossController.AddLife();
			MonsterAI monsterAI = _enemyController.BossController.Monster.GetComponent<MonsterAI>();
			if (monsterAI.State == MonsterAI.EnemyState.Following)
			{
				monsterAI.Recharge();
			}
		}
	}
	
	void StopLightning ()
	{
		_lightningBolt.Stop();
		_enemyController.BossController.IsRecharging = false;
	}
	
	// Update is called once per frame
	void Update () {}
	
	public void Digging ()
	{
		if (_bobbingScript != null && !_bobbingScript.enabled)
		{
			_bobbingScript.enabled = true;
		}
		if (_particleSystem != null && !_particleSystem.isPlaying)
		{
			_particleSystem.Play();
		}
		if (_audioSource != null && !_audioSource.isPlaying)
		{
			_audioSource.Play();
		}
	}
	
	public void CompletedDigging ()
	{
		_lightningTarget.gameObject.SetActive (false);
	}
	
	public void StopDigging ()
	{
		if (_bobbingScript != null && _bobbingScript.enabled)
		{
			_bobbingScript.enabled = false;
		}
		if (_particleSystem != null && _particleSystem.isPlaying)
		{
			_particleSystem.Stop();
		}
		if (_audioSource != null && _audioSource.isPlaying)
		{
			_audioSource.Stop();
		}
	}
}
