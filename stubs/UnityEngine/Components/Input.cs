// Stand-in for Unity's Input, written from this project's callers, with no input device: the host program sets
// the state through Host (HostInput.cs); edges last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static Vector3 accel, mouse;
        // Keys pressed for the current frame only.
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 acceleration { get { return accel; } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool anyKey { get { return keys.Count > 0 || buttons[0] || buttons[1] || buttons[2]; } }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

        public static float GetAxis(string axisName)
        {
            float value;
            axes.TryGetValue(axisName, out value);
            return value;
        }

        internal static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        internal static void SetMouseButton(int button, bool down)
        {
            buttons[button] = down;
            if (down) buttonsDown[button] = true;
            else buttonsUp[button] = true;
        }

        internal static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>Called at the end of every frame: key presses and mouse edges end.</summary>
        internal static void EndFrame()
        {
            keys.Clear();
            Host.guiButton = null;
            for (int i = 0; i < 3; i++)
            {
                buttonsDown[i] = false;
                buttonsUp[i] = false;
            }
        }

        internal static void Clear()
        {
            EndFrame();
            accel = Vector3.zero;
            mouse = Vector3.zero;
            for (int i = 0; i < 3; i++) buttons[i] = false;
            axes.Clear();
        }
    }
}
