/*
 * Moves the object along a sine wave around its starting local position on whichever axes are
 * ticked, advancing a phase timer each physics step; setting Active to false freezes it at its
 * current offset.
 */
using UnityEngine;

public class Bob : MonoBehaviour
{
	[SerializeField] private bool _x;
	[SerializeField] private bool _y;
	[SerializeField] private bool _z;
	[SerializeField] private float _bobbingSpeed = 0.18f;
	[SerializeField] private float _bobbingAmount = 0.2f;
	/// <summary>
	/// Phase in radians, kept within 0 to 2π by the wrap below so it never grows without bound.
	/// </summary>
	private float _timer = 0.0f;
	private float _xMidpoint = 0.0f;
	private float _yMidpoint = 0.0f;
	private float _zMidpoint = 0.0f;
	private bool _active = true;
	
	public bool Active { set { _active = value; } }
	
	void Start ()
	{
		_xMidpoint = transform.localPosition.x;
		_yMidpoint = transform.localPosition.y;
		_zMidpoint = transform.localPosition.z;
	}
	
	void FixedUpdate ()
	{
		if (_active)
		{
			float waveslice = 0.0f;
			waveslice = Mathf.Sin (_timer);
			_timer = _timer + _bobbingSpeed;
			// With the default speed of 0.18, one full bob cycle takes about 35 physics steps,
			// since 2π / 0.18 ≈ 34.9.
			if (_timer > Mathf.PI * 2)
			{
				_timer = _timer - (Mathf.PI * 2);
			}
			if(waveslice != 0)
			{
				float bob = waveslice * _bobbingAmount;
				transform.localPosition = new Vector3 (_xMidpoint + (_x ? bob : 0), _yMidpoint + (_y ? bob : 0), _zMidpoint + (_z ? bob : 0));
			} 
			else 
			{
				transform.localPosition = new Vector3 (_xMidpoint, _yMidpoint, _zMidpoint);
			}
		}
	}
}
