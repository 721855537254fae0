// Stand-in host API (not Unity's): the input setters of Host, used by the host program in place of a device.
namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Device tilt read by Input.acceleration; kept until set again.</summary>
        public static Vector3 acceleration
        {
            get { return Input.accel; }
            set { Input.accel = value; }
        }

        /// <summary>Pointer position in screen pixels read by Input.mousePosition; kept until set again.</summary>
        public static Vector3 mousePosition
        {
            get { return Input.mouse; }
            set { Input.mouse = value; }
        }

        /// <summary>The key is down for the next frame only: GetKeyDown and anyKey are true during it.</summary>
        public static void KeyDown(KeyCode key)
        {
            Input.PressKey(key);
        }

        /// <summary>Presses or releases a mouse button: the Down/Up edge lasts the next frame, the held state stays.</summary>
        public static void MouseButton(int button, bool down)
        {
            Input.SetMouseButton(button, down);
        }

        /// <summary>The text of the GUI button pressed in the next frame only.</summary>
        public static string guiButton;

        public static void SetAxis(string axisName, float value)
        {
            Input.SetAxis(axisName, value);
        }
    }
}
