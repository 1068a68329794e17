// The host's scenes: one plain cemetery for every level of the levels file.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// A plain cemetery for the level: the level controller, the player, graves, gates and exit; then the props
    /// (AddProps) and enemies (AddEnemies) of the other parts.
    /// </summary>
    private static void Cemetery(string level)
    {
        GameObject root = new GameObject("Cemetery");
        AddProps(root, level);
        AddEnemies(root, level);
    }
}
