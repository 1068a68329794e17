/*
 * Holds the data for one collectable item, set in the inspector: its name, icon, description,
 * value and category, plus flags for whether it is needed, collected or fixed. Code can change
 * only the name, icon and collected flag; everything else is read-only.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
	
	[SerializeField] private string _name;
	[SerializeField] private Texture _texture;
	[SerializeField] private string _description;
	[SerializeField] private float _value;
	[SerializeField] private bool _needed;
	[SerializeField] private bool _collected;
	[SerializeField] private CollectableType _type;
	[SerializeField] private bool _fixed;
	
	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}
	
	public Texture Icon
	{
		get { return _texture; }
		set { _texture = value; }
	}
	
	public string Description
	{
		get { return _description; }
	}
	
	public bool Collected {
		get { return _collected; }
		set { _collected = value; }
	}
	
	public bool Needed
	{
		get { return _needed; }
	}
	
	public CollectableType Type
	{
		get { return _type; }
	}
	
	public float Value
	{
		get { return _value; }
	}
	
	public bool IsFixed
	{
		get { return _fixed; }
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// Nested inside Collectable, so other code refers to it as Collectable.CollectableType.
	/// </summary>
	public enum CollectableType
	{
	    Treasure,
		BodyPart,
		Junk,
		MapPiece,
		Key,
		SecretTreasure
	}
}
