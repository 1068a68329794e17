/*
 * One entry of the levels file that LevelSelector loads through LevelCollection. SceneName is the
 * scene that is loaded and the key of the level's saved progress; Name is the title shown in the
 * grid after the level's number.
 */

/// <summary>
/// A level as the level selector lists it.
/// </summary>
public class Level
{
    #region Fields

    /// <summary>
    /// The scene to load, e.g. "01. Digging 101".
    /// </summary>
    public string SceneName;

    /// <summary>
    /// The title shown after the level's number, e.g. "Digging 101".
    /// </summary>
    public string Name;

    /// <summary>
    /// A scene that loads instead of the level, when set; it leads on to the level itself.
    /// </summary>
    public string Cutscene;

    /// <summary>
    /// How many levels in a row must be completed before this one opens.
    /// </summary>
    public int UnlockedAfter;

    public bool HasSecretTreasure;
    #endregion
}
