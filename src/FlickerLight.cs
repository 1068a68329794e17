/*
 * While enabled, blinks the attached Light on and off at random intervals of at most about a
 * second, and after Flicker's duration leaves it in the requested end state.
 */
using UnityEngine;
using System.Collections;

public class FlickerLight : MonoBehaviour
{
	[SerializeField]
	private bool _enabled = false;
	
	private float _lastFlicker;
	
	private Light _light;
	
	private void Start()
	{
		_light = GetComponent<Light>();
		
		_lastFlicker = Time.time;
	}
	
	private void Update()
	{
		if(_enabled && Time.time - _lastFlicker > Random.value)
		{
			_light.enabled = !_light.enabled;
			_lastFlicker = Time.time;
		}
	}
	
	public void Flicker(float duration)
	{
		// Defaults to ending with the light on.
		Flicker(duration, true);
	}
	
	public void Flicker(float duration, bool endState)
	{
		_enabled = true;
			
		StartCoroutine(Wait(duration, endState));
	}
	
	IEnumerator Wait(float seconds, bool endState)
	{
		yield return new WaitForSeconds(seconds);
		
		_enabled = false;
		_light.enabled = endState;
	}
}
