/*
 * Holds game-wide state behind a lazily created static singleton: the save slot, the difficulty,
 * HUD and invincibility flags, and a UserProgress record. Static properties forward to that one
 * instance. CreateNewGame and ResumeGame swap in a fresh or loaded progress record. Setting the
 * difficulty or the golden shovel, or saving a level, writes progress to the current slot straight
 * away; other setters only change memory until Save is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController {

	private static GameController instance;
	
	private const string VERSION = "1.0.7";
	private const bool IS_DEMO = false;
	private const bool IS_INDIECITY = false;
	private int _slot;
	private bool _introPlayed;
	private DifficultyLevel _difficulty;
	private UserProgress _progress = new UserProgress();
	private bool _displayHUD = true;
	private bool _invincible;
	
	/// <summary>
	/// A second construction logs an error and leaves the existing instance in place.
	/// </summary>
	public GameController() {
		if (instance != null) {
			Debug.LogError ("Cannot have two instances of singleton.");
			return;
		}
		instance = this;
		Instance._difficulty = DifficultyLevelController.GetDifficultyLevel (1);
	}
	
	/// <summary>
	/// The first access constructs the object, whose constructor assigns instance, so the getter
	/// can then return it.
	/// </summary>
	private static GameController Instance {
		get	{
			if (instance == null) {
				new GameController();
			}
			return instance;
		}
	}
	
	public static List<LevelProgress> LevelProgresses {
		get { return Instance._progress.Levels; }
	}
	
	public static bool IntroPlayed {
		get { return Instance._introPlayed; }
		set { Instance._introPlayed = value; }
	}
	
	public static int LastDifficultySelected {
		get { return Instance._progress.LastDifficultySelected; }
	}
	
	public static int LastLevelSelected {
		get { return Instance._progress.LastLevelSelected; }
		set { Instance._progress.LastLevelSelected = value; }
	}
	
	public static DifficultyLevel Difficulty  {
		get { return Instance._difficulty; }
		// Also records the ID as the last selected difficulty and saves immediately.
		set {
			Instance._difficulty = value;
			Instance._progress.LastDifficultySelected = value.ID;
			GameController.Save ();
		}
	}
	
	/// <summary>
	/// Stays 0 until CreateNewGame or ResumeGame sets it.
	/// </summary>
	public static int Slot {
		get { return Instance._slot; }
	}
	
	public static string Version {
		get { return VERSION; }
	}
	
	public static bool IsDemo {
		get { return IS_DEMO; }
	}
	
	public static bool IsIndieCity {
		get { return IS_INDIECITY; }
	}
	
	public static bool DisplayHUD {
		get { return Instance._displayHUD; }
		set { Instance._displayHUD = value; }
	}
	
	public static bool Invincible {
		get { return Instance._invincible; }
		set { Instance._invincible = value; }
	}
	
	public static bool CollectedGoldenShovel {
		get { return Instance._progress.GoldenShovel; }
		set { Instance._progress.GoldenShovel = value; Save(); }
	}
	
	public static int LastNumberOfCompletedLevels {
		get{ return Instance._progress.LastNumberOfCompletedLevels;}
		set{ Instance._progress.LastNumberOfCompletedLevels = value;}
	}
	
	/// <summary>
	/// Overwrites whatever is stored in the slot with empty progress.
	/// </summary>
	public static void CreateNewGame(int slot) {
		Instance._slot = slot;
		Instance._progress = new UserProgress();
		Instance._progress.Save(slot);
		Debug.Log ("New game created in slot " + Instance._slot);
	}
	
	public static void ResumeGame(int slot) {
		Instance._slot = slot;
		Instance._progress = UserProgress.Load(slot);
		Debug.Log ("Game resumed from slot " + Instance._slot);
		Debug.Log ("Levels loaded: " + Instance._progress.Levels.Count);
	}
	
	public static void Save() {
		Instance._progress.Save(GameController.Slot);
		Debug.Log ("Saved in slot " + Instance._slot);
	}
	
	/// <summary>
	/// Replaces the first stored entry with the same SceneName. The break exits right after Remove,
	/// because continuing to enumerate a modified List throws.
	/// </summary>
	public static void SaveLevel(LevelProgress levelProgress) {
		foreach (LevelProgress lvl in Instance._progress.Levels) {
			if (lvl.SceneName == levelProgress.SceneName) {
				Instance._progress.Levels.Remove(lvl);
				break;
			}
		}
		Instance._progress.Levels.Add(levelProgress);
		Instance._progress.Save(GameController.Slot);
		Debug.Log("Saved level in slot " + Instance._slot);
	}
}
