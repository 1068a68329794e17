// The host's scenes: "Logo", "Intro" and "Credits".
using UnityEngine;

public static partial class Scenes
{
    private static void Logo()
    {
    }

    private static void Intro()
    {
    }

    private static void Credits()
    {
    }
}
