// Plain stand-in for the Unity engine's Font: a named font asset, never rendered.
namespace UnityEngine
{
    /// <summary>
    /// A font asset; only its name is held.
    /// </summary>
    public class Font : Object
    {
    }
}
