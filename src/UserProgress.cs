/*
 * Keeps one save slot's progress and round-trips it as XML in a per-slot file under the persistent
 * data folder, named by appending the slot number. Load returns null when that file is missing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlRoot("UserProgress")]
public class UserProgress {

  public bool GoldenShovel;
  public int LastNumberOfCompletedLevels;
	public int LastLevelSelected;
	[XmlArray("LevelsProgress"), XmlArrayItem("Level")]
  public List<LevelProgress> Levels = new List<LevelProgress>();
	/// <summary>
	/// A file lacking this element leaves it at 1, because XmlSerializer builds the object through
	/// its initializers.
	/// </summary>
	public int LastDifficultySelected = 1;

	public static bool Exists(int slot)
	{
    string path = Path.Combine(Application.persistentDataPath, "TheGraveDigger.save" + slot);
    return File.Exists(path);
	}

  public static UserProgress Load(int slot)
  {
		string path = Path.Combine(Application.persistentDataPath, "TheGraveDigger.save" + slot);
    UserProgress up = null;
    if (File.Exists(path)) {
      var serializer = new XmlSerializer(typeof(UserProgress));
      var stream = new FileStream(path, FileMode.Open);
      try {
        up = serializer.Deserialize(stream) as UserProgress;
      } catch (System.InvalidOperationException fe) {
        Debug.LogError("Format Exception when trying to load in progress: " + fe.InnerException.ToString());
      } finally {
        // Closing in finally keeps a failed parse from holding the file open for a later Save.
        stream.Dispose();
      }
    }
    return up;
  }

  public void Save(int slot)
  {
		string path = Path.Combine(Application.persistentDataPath, "TheGraveDigger.save" + slot);
    var serializer = new XmlSerializer(typeof(UserProgress));
    // FileMode.Create truncates an existing file, so shorter XML leaves no stale tail.
    using(var stream = new FileStream(path, FileMode.Create))
    {
      serializer.Serialize(stream, this);
    }   
  }
}
