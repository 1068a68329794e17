using UnityEngine;
using Pathfinding;

public class DiggyAIPath : AIPath
{
	/// <summary>
	/// On arrival the agent stops moving and searching for paths, and the level's gates close (unless
	/// the level leaves them open).
	/// </summary>
	public override void OnTargetReached ()
	{
		base.OnTargetReached ();
		
		canMove = false;
		canSearch = false;
		
		GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>().CloseGates();
	}
	
	public void Cancel()
	{
		canMove = false;
		canSearch = false;
		
		enabled = false;
	}
}
