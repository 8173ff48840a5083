// Stand-in for Unity: UnityEngine.Input (only what the game calls). There is no keyboard or mouse:
// the Player presses keys through PressKey, and each press counts as down (and held) for exactly
// one frame, the tick after the call.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly object Gate = new object();
        private static readonly List<KeyCode> PendingKeys = new List<KeyCode>();
        private static readonly List<KeyCode> KeysDown = new List<KeyCode>();

        public static bool anyKeyDown => KeysDown.Count > 0;

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && KeysDown.Contains(key);

        // A press lasts one frame, so a key is held exactly in the frame it went down.
        public static bool GetKey(KeyCode key) => key != KeyCode.None && KeysDown.Contains(key);

        // No mouse: no button ever goes down.
        public static bool GetMouseButtonDown(int button) => false;

        // Stand-in API (not Unity's): the key counts as pressed during the next frame.
        public static void PressKey(KeyCode key)
        {
            lock (Gate)
                PendingKeys.Add(key);
        }

        // The keys pressed this frame, in press order (the loop turns them into OnGUI key events).
        internal static IReadOnlyList<KeyCode> KeysDownThisFrame => KeysDown;

        // Called by Time.Advance at the start of each tick: presses made since the previous tick
        // become this frame's input.
        internal static void BeginFrame()
        {
            lock (Gate)
            {
                KeysDown.Clear();
                foreach (KeyCode key in PendingKeys)
                    if (!KeysDown.Contains(key))
                        KeysDown.Add(key);
                PendingKeys.Clear();
            }
        }

        // Called by the player loop at the end of each tick: this frame's presses are released.
        internal static void EndFrame()
        {
            lock (Gate)
            {
                KeysDown.Clear();
            }
        }
    }
}
