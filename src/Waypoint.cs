/*
 * Draws a waypoint icon at this object's position as an editor gizmo.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "Images/waypoint.png");
	}
}
