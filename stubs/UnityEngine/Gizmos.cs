// Plain stand-in for the Unity engine's Gizmos: editor drawing, which does nothing here.

namespace UnityEngine
{
    /// <summary>
    /// Editor-only drawing: no-ops.
    /// </summary>
    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }
}
