// Stand-in for the engine's keyboard/mouse input (Input, KeyCode); the host presses and holds keys.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Key codes the game uses (engine values).</summary>
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        E = 101,
        F = 102,
        G = 103,
        Q = 113,
        R = 114,
        Mouse0 = 323,
        Mouse1 = 324
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();

        /// <summary>Host API: the key goes down for the next frame only.</summary>
        public static void Press(KeyCode key) => Pressed.Add(key);

        /// <summary>Host API: holds or releases the key.</summary>
        public static void Hold(KeyCode key, bool held)
        {
            if (held)
            {
                Held.Add(key);
            }
            else
            {
                Held.Remove(key);
            }
        }

        public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);

        public static bool GetKey(KeyCode key) => Held.Contains(key) || Pressed.Contains(key);

        internal static void EndFrame() => Pressed.Clear();

        internal static void Reset()
        {
            Pressed.Clear();
            Held.Clear();
        }
    }
}
