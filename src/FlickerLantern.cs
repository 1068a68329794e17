/*
 * Makes a lantern flicker for a set time by toggling its light and switching its material between
 * dim and bright grey, then leaves it lit.
 */
using UnityEngine;
using System.Collections;

public class FlickerLantern : MonoBehaviour
{
	[SerializeField]
	private bool _enabled = false;
	
	[SerializeField]
	private Light _light;
	
	private float _lastFlicker;
	
	private bool _lit = true;
	
	private Material _material;
	
	private void Start()
	{
		_material = transform.renderer.material;
		
		_lastFlicker = Time.time;
	}
	
	private void Update()
	{
		// Random.value is drawn anew each frame, so each toggle waits a random interval of at most
		// about one second.
		if(_enabled && Time.time - _lastFlicker > Random.value)
		{
			if(_lit)
			{
				_material.color = new Color(0.2f, 0.2f, 0.2f);
				_light.enabled = false;
			}
			else
			{
				_material.color = new Color(0.8f, 0.8f, 0.8f);
				_light.enabled = true;
			}
			
			_lit = !_lit;
			
			_lastFlicker = Time.time;
		}
	}
	
	public void Flicker(float duration)
	{
		_enabled = true;
			
		StartCoroutine("Wait", duration);
	}
	
	/// <summary>
	/// Restores the lit state, so the next flicker's first toggle dims the lantern.
	/// </summary>
	IEnumerator Wait(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		_enabled = false;
		_light.enabled = true;
		_lit = true;
		
		_material.color = new Color(0.8f, 0.8f, 0.8f);
	}
}
