// Plain stand-in for the Unity engine's GUIText: screen text that GUIRecorder lists while it is shown.
namespace UnityEngine
{
    /// <summary>
    /// Text shown on screen while the component is enabled and its object active.
    /// </summary>
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }
}
