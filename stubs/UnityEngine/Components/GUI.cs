// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout), written from this project's callers, with no
// renderer: the text drawn goes to Host.guiText; a button is pressed in the frame whose Host.guiButton is its text.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            Host.guiText.Add(text);
            return text == Host.guiButton;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
            Host.guiText.Add(text);
        }

        public static bool Button(string text)
        {
            Host.guiText.Add(text);
            return text == Host.guiButton;
        }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }
    }
}
