/*
 * One level's saved record, kept in UserProgress.Levels and written with it as XML, one per scene
 * name. LevelController.GetLevelProgress fills it at the end of a level, GameController.SaveLevel
 * stores it, and LevelSelector reads it back for the crowns, best times and treasure counts.
 */

/// <summary>
/// A level's saved progress. A best time of 0 means that difficulty has no time recorded yet.
/// </summary>
public class LevelProgress
{
    #region Fields

    /// <summary>
    /// The scene this record belongs to, e.g. "01. Digging 101".
    /// </summary>
    public string SceneName;

    public bool HasSecretTreasure;
    public bool SecretTreasureCollected;

    public bool CompletedEasy;
    public bool CompletedMedium;
    public bool CompletedHard;

    public int GravesTotal;
    public int GravesDug;
    public int TreasureTotal;
    public int TreasureCollected;
    public int TimesDied;

    /// <summary>
    /// Times are whole seconds of unpaused play.
    /// </summary>
    public long TimeLast;
    public long TimeBestEasy;
    public long TimeBestMedium;
    public long TimeBestHard;
    #endregion
}
