// Plain stand-in for the Unity engine's GUI Event: one Repaint event for each OnGUI call.
namespace UnityEngine
{
    /// <summary>
    /// Kinds of GUI event (Unity's numbering).
    /// </summary>
    public enum EventType
    {
        Repaint = 7,
        Layout = 8,
    }

    /// <summary>
    /// The GUI event being processed. Event.current is never null and is a Repaint event with the mouse
    /// off screen unless a host or test sets it otherwise.
    /// </summary>
    public class Event
    {
        private static Event _current = new Event();

        /// <summary>
        /// The event being processed; setting null restores the default Repaint event.
        /// </summary>
        public static Event current
        {
            get { return _current; }
            set { _current = value ?? new Event(); }
        }

        public EventType type { get; set; } = EventType.Repaint;

        /// <summary>
        /// Mouse position in GUI coordinates; off screen by default, so nothing is hovered.
        /// </summary>
        public Vector2 mousePosition { get; set; } = new Vector2(-1f, -1f);
    }
}
