/*
 * A boss monster that follows the player, charges at a given target, and can be tripped by a
 * partly dug grave. SetWalkingAnimation puts it into Following with the walking loop, and
 * SetTarget switches it to Charging at chase speed. Recharge halts a Following monster until
 * StopRecharging returns it to walking. Update defaults the target to the player and freezes
 * movement, animation and the local sound while paused. One-shot cues play on the main camera's
 * audio source; loops play on the monster's own source.
 */
using System;
using UnityEngine;
using System.Collections;
using Pathfinding;

public class MonsterAI : MonoBehaviour {
  [SerializeField] AnimationClip _walkingAnimation;
  [SerializeField] AnimationClip _chargingAnimation;
  [SerializeField] AnimationClip _recoveringAnimation;
  [SerializeField] AnimationClip _rechargingAnimation;
  [SerializeField] AudioClip _walkingSound;
  [SerializeField] AudioClip _chargingSound;
  [SerializeField] AudioClip _startingChargeSound;
  [SerializeField] AudioClip _endingChargeSound;
  [SerializeField] AudioClip _rechargingSound;
  [SerializeField] AudioClip _deathSound;
  [SerializeField] AudioClip _grumbleSound;
  [SerializeField] float _walkSpeed = 3f;
  [SerializeField] float _chaseSpeed = 8f;
  Animation _animation;
  AudioSource _audioSource;
  AudioSource _localAudioSource;
  AIPath _follow;
  Transform _object;
  /// <summary>
  /// Update never enables movement in Recovering or Recharging, so it stays put until another state
  /// is set.
  /// </summary>
  EnemyState _state = EnemyState.Recovering;

  public void SetWalkingAnimation() {
    // The lookup repeats here only if Awake has not already cached the animation.
    if (_animation == null) {
      _animation = transform.Find("monster").GetComponent<Animation>();
    }

    // 0.5 matches the walking speed Update restores after a pause.
    _animation[_walkingAnimation.name].speed = .5f;
    _animation.CrossFade(_walkingAnimation.name);
    _state = EnemyState.Following;

    _localAudioSource.clip = _walkingSound;
    _localAudioSource.Play();
  }

  public EnemyState State {
    get { return _state; }
    set { _state = value; }
  }

  void Awake() {
    _follow = transform.GetComponent<AIPath>();
    _audioSource = Camera.mainCamera.GetComponent<AudioSource>();
    _localAudioSource = transform.GetComponent<AudioSource>();

    if (_animation == null) {
      _animation = transform.Find("monster").GetComponent<Animation>();
    }

    // The recovering clip plays once instead of looping.
    _animation[_recoveringAnimation.name].wrapMode = WrapMode.Once;
    _follow.speed = _walkSpeed;

    StartCoroutine(PlayGrumbleSound());
  }

  IEnumerator PlayGrumbleSound() {
    // Random.Range with ints excludes the maximum, so the wait is 5 to 19 whole seconds.
    yield return new WaitForSeconds(UnityEngine.Random.Range(5, 20));

    if (_state == EnemyState.Following && DiggyController.State != CharacterState.Digging && !LevelController.IsPaused) {
      _localAudioSource.PlayOneShot(_grumbleSound);
    }

    // Starting a fresh copy keeps the grumble repeating for the component's lifetime.
    StartCoroutine(PlayGrumbleSound());
  }

  public void Recharge() {
    // Only a Following monster in a started, unpaused level can recharge.
    if (LevelController.Started && !LevelController.IsPaused && _state == EnemyState.Following) {
      _localAudioSource.Stop();
      _state = EnemyState.Recharging;
      _follow.canMove = false;
      _animation[_rechargingAnimation.name].speed = 1f;
      _animation.Play(_rechargingAnimation.name);
      _audioSource.PlayOneShot(_rechargingSound);
    }
  }

  public void StopRecharging() {
    if (_state == EnemyState.Recharging) {
      SetWalkingAnimation();

      // If paused, Update re-enables movement after the pause ends.
      if (!LevelController.IsPaused) {
        _follow.canMove = true;
      }
    }
  }

  void Update() {
    if (_follow.target == null) {
      GameObject player = GameObject.FindGameObjectWithTag("Player");

      if (player != null) {
        _follow.target = player.transform;
      }
    }

    // Every clip speed goes to zero, so animations hold their pose rather than stopping.
    if(LevelController.IsPaused) {
      if (_follow.canMove) {
        _follow.canMove = false;
      }

      _animation[_walkingAnimation.name].speed = 0f;
      _animation[_rechargingAnimation.name].speed = 0f;
      _animation[_recoveringAnimation.name].speed = 0f;
      _animation[_chargingAnimation.name].speed = 0f;

      if (_localAudioSource.isPlaying) {
        _localAudioSource.Stop();
      }
    } else {

      // Movement resumes in every state except Recharging and Recovering.
      if (!_follow.canMove && _state != EnemyState.Recharging && _state != EnemyState.Recovering) {
        _follow.canMove = true;
      } 

      _animation[_walkingAnimation.name].speed = 0.5f;
      _animation[_rechargingAnimation.name].speed = 1f;
      _animation[_recoveringAnimation.name].speed = 1f;
      _animation[_chargingAnimation.name].speed = 1f;

      // Restarts the looping local sound stopped while paused; Recharge stops it until StopRecharging.
      if (!_localAudioSource.isPlaying && _state != EnemyState.Recharging) {
        _localAudioSource.Play();
      }
    }
  }

  public void SetTarget(Transform target) {
    // The start cue plays on the camera source; the charging loop replaces the walking loop on the
    // local source.
    _audioSource.PlayOneShot(_startingChargeSound);
    _state = EnemyState.Charging;
    _follow.target = target;
    _follow.speed = _chaseSpeed;

    _localAudioSource.clip = _chargingSound;
    _localAudioSource.Play();

    _animation[_chargingAnimation.name].speed = 1f;
    _animation.CrossFade(_chargingAnimation.name);
  }
  
  void OnTriggerEnter(Collider collider) {
    // Trigger zones with these tags are ignored.
    if (collider.transform.tag != "Bounds" && collider.transform.tag != "EnemyTerritory" && collider.transform.tag != "ZoomZone") {
      _object = collider.transform;

      if (_object != null && _object.tag == "Grave") {
        GraveProperties prop = _object.GetComponent<GraveProperties>();
        // A grave trips the monster at most once, only during a charge, and only when it is at
        // least 50 percent dug.
        if (prop.PercentDug >= 50 && !prop.TrippedMonster && _state == EnemyState.Charging) {
          prop.TrippedMonster = true;
          TriggerTrip(_object);
        }
      }
    }
  }
  
  void OnTriggerStay(Collider collider) {
    // Repeating the enter check each physics step lets a grave trip the monster if it reaches 50
    // percent, or a charge starts, while they already overlap.
    OnTriggerEnter(collider);
  }

  public void TriggerTrip(Transform grave) {
    _audioSource.PlayOneShot(_deathSound);
    
    // The boss controller is searched by tag on every trip.
    GameObject.FindGameObjectWithTag("BossController").GetComponent<BossController>().Tripped(grave);
  }

  public enum EnemyState {
    Following,
    Charging,
    Recovering,
    Recharging,
    InnocentCalling
  }
}
