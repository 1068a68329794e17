// The host's scenes: the cemetery's switches, gates, coffins, beacons, headstone camera, book, zoom zone, see-through object.
using UnityEngine;

public static partial class Scenes
{
    private static void AddProps(GameObject root, string level)
    {
    }
}
