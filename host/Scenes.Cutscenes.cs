// The host's scenes: "Pub", "Lab" and "LastCutscene".
using UnityEngine;

public static partial class Scenes
{
    private static void Pub()
    {
    }

    private static void Lab()
    {
    }

    private static void LastCutscene()
    {
    }
}
