/*
 * Builds the three difficulty levels lazily on first use and hands them out by index, where each
 * level's index equals its ID: 0 is Easy, 1 is Normal and 2 is Hard.
 */
using UnityEngine;

public class DifficultyLevelController : MonoBehaviour 
{
	private static DifficultyLevel[] _levels;
	
	private static void CreateDifficulties()
	{
		_levels = new DifficultyLevel[3];
		
		_levels[0] = new DifficultyLevel(0, "Easy",   5, false, 0.75f, false);
		_levels[1] = new DifficultyLevel(1, "Normal", 3, false, 1f,    false);
		_levels[2] = new DifficultyLevel(2, "Hard",   1, true,  1.5f,  true);
	}
	public static DifficultyLevel GetDifficultyLevel(int level)
	{
		if(_levels == null)
			CreateDifficulties();
		
		// The level is indexed directly, so it must be 0, 1 or 2.
		return _levels[level];
	}
	public static string[] GetDifficultyLevelNames()
	{
		if(_levels == null)
			CreateDifficulties();
		
		string[] names = new string[_levels.Length];
		for(int i = 0; i < _levels.Length; i++)
		{
			// Names come back in the same order as the indices, so a chosen position can be passed
			// back to GetDifficultyLevel.
			names[i] = _levels[i].Name;
		}
		
		return names;
	}
}
