// Plain stand-in for the Unity engine's Light: its settings are held, nothing is lit.

namespace UnityEngine
{
    /// <summary>
    /// A light: values held and read back.
    /// </summary>
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }
}
