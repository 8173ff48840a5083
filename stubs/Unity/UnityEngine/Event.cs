// Stand-in for Unity: UnityEngine.Event and EventType (only what the game reads in OnGUI).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Event
    {
        internal Event(EventType type, KeyCode keyCode)
        {
            this.type = type;
            this.keyCode = keyCode;
        }

        // The event OnGUI is handling; set by the player loop around each OnGUI pass, null outside.
        public static Event current { get; internal set; }

        public EventType type { get; }
        public KeyCode keyCode { get; }
        public bool isKey => type == EventType.KeyDown;

        // The OnGUI passes of one frame, in order: one KeyDown per key pressed this frame, then a
        // Repaint. The loop sets current to each and calls OnGUI once per event.
        internal static List<Event> ForFrame()
        {
            var events = new List<Event>();
            foreach (KeyCode key in Input.KeysDownThisFrame)
                events.Add(new Event(EventType.KeyDown, key));
            events.Add(new Event(EventType.Repaint, KeyCode.None));
            return events;
        }
    }

    public enum EventType
    {
        KeyDown = 4,
        Repaint = 7
    }
}
