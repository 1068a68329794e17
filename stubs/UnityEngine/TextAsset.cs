// Plain stand-in for the Unity engine's TextAsset: a named text.

namespace UnityEngine
{
    /// <summary>
    /// A text file of the project.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly string _text;

        /// <summary>
        /// A text asset holding the text (the name is set apart).
        /// </summary>
        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }
}
