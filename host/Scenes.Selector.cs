// The host's scenes: "LevelSelector".
using UnityEngine;

public static partial class Scenes
{
    private static void LevelSelector()
    {
    }
}
