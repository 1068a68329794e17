/*
 * Runs the boss monster's knockdown cycle and the lightning tied to the level's thunder. Tripped
 * swaps the walking monster for a physics ragdoll, takes a life, and either ends the level or
 * starts GetUp. GetUp waits for the ragdoll to settle, spawns a fresh monster where it lies and
 * poses its skeleton from the ragdoll. GetIntoGettingUpPosition then blends that skeleton toward
 * the first frame of a frozen get-up clip before playing the real clip, and Update hands control
 * back to pathfinding when the clip ends. _ragdoll, _gettingIntoPosition and _gettingUp act as
 * guards, so Tripped and Charge refuse while a knockdown is in progress.
 */
using UnityEngine;
using System.Collections;

public class BossController : MonoBehaviour
{
	[SerializeField] private LevelController	_levelController;
	[SerializeField] private Transform 			_monsterTarget;
	[SerializeField] private Transform 			_monsterPrefab;
	[SerializeField] private Transform 			_ragdollPrefab;
	/// <summary>
	/// Used in place, not instantiated: its child "monster" holds the get-up clips frozen at speed
	/// 0 and serves as the reference pose that the respawned monster blends toward.
	/// </summary>
	[SerializeField] private Transform 			_tempPrefab;
	[SerializeField] private AnimationClip 		_getUpFrontAnimation;
	[SerializeField] private AnimationClip 		_getUpBackAnimation;
	[SerializeField] private LightningBolt 		_lightning;

	private Transform			_monster;
	private Transform			_ragdoll;
	private bool				_uprighting;
	private Quaternion			_uprightRotation;
	private bool				_gettingIntoPosition = false;
	private bool 				_gettingUp = false;
	private bool				_onBack = false;
	private WeatherController 	_weatherController;
	/// <summary>
	/// Y of the monster at the moment it tripped, so the respawned monster stands at its original
	/// height rather than at the ragdoll's.
	/// </summary>
	private float				_monsterSpawnHeight;
	
	/// <summary>
	/// Starts at 3 and AddLife caps it at 3; Tripped ends the level when it reaches 0.
	/// </summary>
	private int					_lives = 3;
	private bool 				_isRecharging = false;

	public Transform Monster { get { return _monster; } }
	public Transform Ragdoll { get { return _ragdoll; } }
	
	public void AddLife()
	{
		// At full lives nothing changes, so _isRecharging is only raised when a life was actually
		// added.
		if (_lives < 3)
		{
			_lives++;
			_isRecharging = true;
		}
	}

	public int Lives
	{ 
		get { return _lives; }
	}

	public bool IsRecharging
	{
		get { return _isRecharging; }
		set { _isRecharging = value; }
	}
		
	private void Start ()
	{
		// Only the first monster is found by tag; after each knockdown _monster points to a newly
		// instantiated copy.
		_monster = GameObject.FindGameObjectWithTag("Monster").transform;
		_monster.GetComponent<MonsterAI>().SetWalkingAnimation();
		
		// Speed 0 means that when GetUp plays one of these clips, the pose holds at its first
		// frame and becomes a static target to blend toward.
		_tempPrefab.Find("monster").animation[_getUpFrontAnimation.name].speed = 0;
		_tempPrefab.Find("monster").animation[_getUpBackAnimation.name].speed = 0;

		GameObject level = GameObject.FindGameObjectWithTag("Level");
		_weatherController = level.GetComponent<WeatherController>();
		_weatherController.Thunder += FireLightning;

		_lightning.FinishedStriking += LightningStopped;
	}
	
	private void FireLightning()
	{
		// Thunder only produces a strike once the level has started and while it is not paused.
		if (LevelController.Started && !LevelController.IsPaused)
			_lightning.Begin();
	}
	
	private void LightningStopped()
	{
		// _monster is null between the ragdoll swap and the respawn, and recharging is left alone
		// while the get-up clip runs.
		if (_monster != null && !_gettingUp)
			_monster.GetComponent<MonsterAI>().StopRecharging();
	}

	private void Update ()
	{
		// The get-up clips are set to WrapMode.Once, so isPlaying turns false when one finishes;
		// this restores walking and the pathfinding that GetUp switched off.
		if (_gettingUp && _monster != null && !_monster.Find("monster").animation.isPlaying && !LevelController.IsPaused)
		{
			_gettingUp = false;
			_monster.GetComponent<MonsterAI>().SetWalkingAnimation();
			_monster.GetComponent<AIPath>().canMove = true;
			_monster.GetComponent<AIPath>().canSearch = true;
		}			
	}
	
	public void Tripped (Transform grave)
	{
		// A second trip while a ragdoll exists is ignored, so only one life is lost per knockdown.
		if (_ragdoll != null || _uprighting)
		{
			Debug.Log ("Already ragdoll");
		}
		else
		{
			MonsterAI monsterAI = _monster.GetComponent<MonsterAI>();
			monsterAI.State = MonsterAI.EnemyState.Recovering;
							
			// The ragdoll takes the monster's pose and is pushed along the monster's facing
			// through the spine bone, so it falls forward.
			_ragdoll = (Transform)Instantiate(_ragdollPrefab, _monster.position, _monster.rotation);
			_ragdoll.Find("Armature/Spine1").rigidbody.AddForce(_monster.forward * 10000);
			// Rotation and height are recorded before Destroy, because GetUp needs them after the
			// monster is gone.
			_uprightRotation = _monster.rotation;
			_monsterSpawnHeight = _monster.position.y;
	
			Destroy(_monster.gameObject);
			
			// With 3 lives the first two trips lead to GetUp; the third takes lives from 1 to 0,
			// saves progress and loads LastCutscene.
			_lives--;

			if (_lives > 0)
				StartCoroutine(GetUp(grave));
			else
			{
				GameController.SaveLevel(_levelController.GetLevelProgress());
				Application.LoadLevel("LastCutscene");
			}
		}
	}
	
	/// <summary>
	/// Returns false while knocked down or getting up. Otherwise it moves the shared target to the
	/// centre of the grave's collider and returns true, though the monster is only redirected if it
	/// is Following.
	/// </summary>
	public bool Charge (Transform grave)
	{
		if (!_gettingUp && !_gettingIntoPosition && _ragdoll == null)
		{
			_monsterTarget.position = grave.collider.bounds.center;
			MonsterAI monsterAI = _monster.GetComponent<MonsterAI>();
			if (monsterAI.State == MonsterAI.EnemyState.Following)
				monsterAI.SetTarget(_monsterTarget);
			
			return true;
		}
		
		return false;
	}
	
	private IEnumerator GetUp(Transform target)
	{	
		// After 2 seconds it polls every frame until the spine's squared speed is at most 0.05,
		// that is under about 0.22 units per second.
		yield return new WaitForSeconds(2);
		
		//	Wait until ragdoll stops moving to determine up/back
		while (_ragdoll.Find("Armature/Spine1").rigidbody.velocity.sqrMagnitude > .05f)
			yield return null;
		
		Vector3 pos = new Vector3(_ragdoll.Find ("Armature/Spine1").position.x, _monsterSpawnHeight, _ragdoll.Find ("Armature/Spine1").position.z);
		// The position uses the spine's x and z with the recorded height. The rotation keeps the
		// pre-trip x and z tilt but takes its yaw from the ragdoll spine, so the monster faces the
		// way the body lies.
		_monster = (Transform)Instantiate(_monsterPrefab, pos, Quaternion.Euler(_uprightRotation.eulerAngles.x, _ragdoll.Find ("Armature/Spine1").rotation.eulerAngles.y, _uprightRotation.eulerAngles.z));
		
		LevelController.ApplyEffectsVolume(_monster);
		
		// Movement stays off until Update sees the get-up clip finish.
		_monster.GetComponent<AIPath>().canMove = false;
		_monster.GetComponent<AIPath>().canSearch = false;
		
		_gettingIntoPosition = true;
		// Unity reports eulerAngles in the 0 to 360 range. A spine pitch of 90 counts as face
		// down, while a pitch of 300, being outside 0 to 180, counts as on its back.
		_onBack = !(_ragdoll.Find ("Armature/Spine1").rotation.eulerAngles.x >= 0 && _ragdoll.Find ("Armature/Spine1").rotation.eulerAngles.x <= 180);
		
		// Unity's Destroy takes effect after the current frame, so the ragdoll's bones can still
		// be read further down this coroutine step.
		Destroy (_ragdoll.gameObject);
		
		if (_onBack)
			_tempPrefab.Find("monster").animation.Play(_getUpBackAnimation.name);
		else
			_tempPrefab.Find("monster").animation.Play(_getUpFrontAnimation.name);
		
		// Aligning the reference to the new monster puts the frozen pose in the same world
		// placement as the skeleton that will blend toward it.
		_tempPrefab.position = _monster.position;
		_tempPrefab.rotation = _monster.rotation;

		// Snap pass: bones are paired by name, and only ragdoll bones that carry a rigidbody copy
		// their rotation and position onto the new monster.
		MatchBoneLocRot (_ragdoll.Find("Armature"), _monster.Find("monster/Armature"), false);
		
		StartCoroutine(GetIntoGettingUpPosition());
	}

	private IEnumerator GetIntoGettingUpPosition()
	{	
		//	Animation
		Transform source = _tempPrefab.Find("monster/Armature");
		Transform target = _monster.Find("monster/Armature");
		
		Transform sourceSpine = source.Find("Spine1");
		Transform targetSpine = target.Find("Spine1");
		
		// Loops until the spines are within 5 degrees. Each frame the spine position is lerped and
		// every bone slerped by Time.deltaTime, so at 60 fps each step closes about 1/60 of the
		// remaining gap.
		while (Quaternion.Angle(sourceSpine.rotation, targetSpine.rotation) > 5)
		{
			_monster.Find("monster/Armature/Spine1").position = Vector3.Lerp (_monster.Find("monster/Armature/Spine1").position, _tempPrefab.Find("monster/Armature/Spine1").position, Time.deltaTime * 1);
			
			MatchBoneLocRot (source, target, true);
			
			yield return null;
		}
		
		// Speed is restored and wrap is set to Once on the live monster, so the clip plays a
		// single time and Update can detect its end.
		_monster.Find("monster").animation[_getUpFrontAnimation.name].speed = 1;
		_monster.Find("monster").animation[_getUpFrontAnimation.name].wrapMode = WrapMode.Once;
		
		_monster.Find("monster").animation[_getUpBackAnimation.name].speed = 1;
		_monster.Find("monster").animation[_getUpBackAnimation.name].wrapMode = WrapMode.Once;
		
		if (_onBack)
			_monster.Find("monster").animation.Play(_getUpBackAnimation.name);
		else
			_monster.Find("monster").animation.Play(_getUpFrontAnimation.name);
		
		// _gettingUp is raised before _gettingIntoPosition is cleared, so Charge stays blocked
		// until Update finishes the get-up.
		_gettingUp = true;
		_gettingIntoPosition = false;
	}
	
	/// <summary>
	/// Walks both hierarchies in step, recursing into children paired by name and skipping children
	/// missing from the target. In animate mode it slerps rotations but leaves the root pair
	/// untouched when both are named Armature; otherwise it copies rotation and position only for
	/// bones with a rigidbody.
	/// </summary>
	private void MatchBoneLocRot (Transform source, Transform target, bool animate)
	{
		if (animate)
		{
			if (source.name != "Armature" || target.name != "Armature")
			{
				//	Animate target bone to new position
				target.rotation = Quaternion.Slerp(target.rotation, source.rotation, Time.deltaTime * 1);	
			}
		}
		else
		{
			if (source.rigidbody != null)
			{
				target.rotation = source.rotation;
				target.position = source.position;
			}
		}

		for (int i = 0; i < source.childCount; i++)
		{
			Transform child = source.GetChild(i);	
			Transform targetChild = target.Find(child.name);
			if (targetChild != null)
			{
				MatchBoneLocRot(child, targetChild, animate);
			}
		}
	}
	
	/// <summary>
	/// Same paired walk as MatchBoneLocRot, but it moves positions only: lerped in animate mode, or
	/// copied for rigidbody bones.
	/// </summary>
	private void MatchBoneLocation (Transform source, Transform target, bool animate)
	{
		if (animate)
		{
			if (source.name != "Armature" || target.name != "Armature")
			{
				//	Animate target bone to new position
				target.position = Vector3.Lerp(target.position, source.position, Time.deltaTime * 1);
			}
		}
		else
		{
			if (source.rigidbody != null)
			{
				target.position = source.position;
			}
		}

		for (int i = 0; i < source.childCount; i++)
		{
			Transform child = source.GetChild(i);	
			Transform targetChild = target.Find(child.name);
			if (targetChild != null)
			{
				MatchBoneLocation(child, targetChild, animate);
			}
		}
	}
}
