// Plain stand-in for the Unity engine's GUIContent: the text and image of a GUI element.
namespace UnityEngine
{
    /// <summary>
    /// What a GUI element shows: text, an image, a tooltip.
    /// </summary>
    public class GUIContent
    {
        public string text { get; set; }

        public Texture image { get; set; }

        public string tooltip { get; set; }

        public GUIContent(string text)
            : this(text, null, "")
        {
        }

        public GUIContent(Texture image)
            : this("", image, "")
        {
        }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text;
            this.image = image;
            this.tooltip = tooltip;
        }
    }
}
