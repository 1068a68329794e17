/*
 * Steers the intro character through _waypoints by giving the AIFollow component the next waypoint
 * as its target once the current one is within 2 units horizontally. Checking stops after the last
 * waypoint. Go activates the inactive object and starts its sounds only once.
 */
using UnityEngine;

public class DiggyIntroAI : MonoBehaviour {
	[SerializeField] private Transform[] _waypoints;
	[SerializeField] private AudioSource _breathingAudio;
	[SerializeField] private AudioSource _runningAudio;
	[SerializeField] private AIFollow _aifollow;
	[SerializeField] private AudioSource _music;

	private int _currentPatrolPoint = 0;
	private AIFollow _follow;

	// Use this for initialization
	void Start () {
		_follow = GetComponent<AIFollow>();
	}
	
	// Update is called once per frame
	void Update () {
		if (_currentPatrolPoint >= _waypoints.Length)
			return;

		// Using the waypoint's own height makes only horizontal distance count.
		Vector3 pos = new Vector3(transform.position.x, _waypoints[_currentPatrolPoint].position.y, transform.position.z);
		
		if (Vector3.Distance(pos, _waypoints[_currentPatrolPoint].position) < 2.0f)
		{		
			_currentPatrolPoint++;
			if (_currentPatrolPoint < _waypoints.Length)
				_follow.target = _waypoints[_currentPatrolPoint];
		}

	}

	public void Go(){
		if (!transform.gameObject.activeSelf)
		{
			transform.gameObject.SetActive(true);
			LevelController.ApplyEffectsVolume();
			_breathingAudio.Play();
			_runningAudio.Play();
			_music.Play();
		}

	}

}
