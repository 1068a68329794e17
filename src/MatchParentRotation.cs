using UnityEngine;

/// <summary>
/// Empty component.
/// </summary>
public class MatchParentRotation : MonoBehaviour
{
	private Quaternion _initialRotation;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Use this for initialization
	void Awake ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
