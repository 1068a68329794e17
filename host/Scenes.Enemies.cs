// The host's scenes: the cemetery's enemies, and the boss in "18. Pentergram".
using UnityEngine;

public static partial class Scenes
{
    private static void AddEnemies(GameObject root, string level)
    {
    }
}
