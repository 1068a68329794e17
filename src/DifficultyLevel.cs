/*
 * Holds the settings of one difficulty: the lives, whether enemies spawn, a grave depth multiplier
 * and a safe zone flag. They are set once in the constructor and exposed only through read-only
 * properties, so an instance never changes after it is built.
 */
using UnityEngine;

public class DifficultyLevel 
{
	private int _id;
	private string _name;
	private int _lives;
	private bool _enemySpawning;
	private float _graveDepthMultiplier;
	private bool _limitSafeZone;
	
	public DifficultyLevel(int id, string name, int lives, bool enemySpawning, 
	                       float graveDepthMultiplier, bool limitSafeZone)
	{
		_id = id;
		_name = name;
		_lives = lives;
		_enemySpawning = enemySpawning;
		_graveDepthMultiplier = graveDepthMultiplier;
		_limitSafeZone = limitSafeZone;
	}
	
	public int ID
	{
		get
		{
			return _id;	
		}
	}
	public string Name
	{
		get
		{
			return _name;
		}
	}
	public int Lives
	{
		get
		{
			return _lives;
		}
	}
	public bool EnemySpawning
	{
		get
		{
			return _enemySpawning;	
		}
	}
	public float GraveDepthMultipler
	{
		get
		{
			return _graveDepthMultiplier;	
		}
	}
	public bool LimitSafeZone
	{
		get
		{
			return _limitSafeZone;	
		}
	}
}
