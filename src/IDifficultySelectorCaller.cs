/*
 * Implemented by the screens that open the DifficultySelector (Menu and LevelSelector), so the
 * selector can hand control back to whichever one opened it.
 */

/// <summary>
/// A screen that shows and hides the difficulty selector.
/// </summary>
public interface IDifficultySelectorCaller
{
    /// <summary>
    /// Shows the selector when true; when false hides it and takes input back.
    /// </summary>
    void ShowDifficultySelector(bool show);
}
