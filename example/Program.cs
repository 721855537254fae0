// The host program: plays Unity's part for this project. It builds the scenes, loads the splash, steps frames at
// 1/30 s and feeds the commands typed on standard input, one a line; `show` prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const string Help = "commands: frames N | tilt X | key NAME | tap | click NAME | press NAME | release NAME | show | quit";

    /// <summary>
    /// World.Register must run before the first scene loads. When input ends without a quit
    /// command, Application.Quit is still called so the host shuts down.
    /// </summary>
    public static void Main()
    {
        World.Register();
        Host.LoadScene("Splash");
        Console.WriteLine(Help);
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Run(line));
        }
        if (!Host.quit)
        {
            Application.Quit();
        }
    }

    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        // Runs of spaces are dropped. The argument is every word after the first, rejoined with
        // single spaces, so "click  a  b" gives "a b".
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
        float number;
        switch (words[0])
        {
            // A missing, non-numeric or negative count fails the guard and falls through to the
            // error message.
            case "frames" when int.TryParse(arg, out var n) && n >= 0:
                Host.Frames(n);
                return "";
            // Only the x component of acceleration changes. Invariant culture makes "0.5" parse
            // the same on any locale.
            case "tilt" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number):
                Host.acceleration = new Vector3(number, Host.acceleration.y, Host.acceleration.z);
                return "";
            // The key name is matched case-insensitively, and one frame is stepped after it.
            case "key" when Enum.TryParse<KeyCode>(arg, true, out var key):
                Host.KeyDown(key);
                Host.Step();
                return "";
            // The press and the release land on separate frames, so the game sees a down and then
            // an up.
            case "tap":
                Host.MouseButton(0, true);
                Host.Step();
                Host.MouseButton(0, false);
                Host.Step();
                return "";
            case "click" when arg != null:
                return Click(arg);
            case "press" when arg != null:
            // Press and release share one body, which picks the delegate by the command word. A
            // null delegate is skipped, but a frame is still stepped.
            case "release" when arg != null:
                var hold = Find(arg)?.GetComponent<PressButton>();
                if (hold == null) return "no active button " + arg + "\n";
                (words[0] == "press" ? hold.onPress : hold.onRelease)?.Invoke();
                Host.Step();
                return "";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "";
        }
        return "cannot read: " + line + " (" + Help + ")\n";
    }

    static GameObject Find(string name)
    {
        // This returns the first object with exactly that name that is active in the hierarchy. A
        // button inside a hidden dialog is never found.
        return Host.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    static string Click(string name)
    {
        var go = Find(name);
        var message = go == null ? null : go.GetComponent<ButtonMessage>();
        var collider = go == null ? null : go.GetComponent<Collider>();
        // An NGUI-style button with an enabled collider wins first. lastHit is set beforehand so
        // the receiver can read what was tapped. With passSelf, the button object is sent as the
        // argument.
        if (message != null && collider != null && collider.enabled)
        {
            UICamera.lastHit = new RaycastHit { collider = collider };
            if (message.passSelf) message.target.SendMessage(message.functionName, go);
            else message.target.SendMessage(message.functionName);
        }
        else if (go != null && go.GetComponent<Button>() != null)
        {
            go.GetComponent<Button>().onClick.Invoke();
        }
        else if (go != null && go.GetComponent<Toggle>() != null && collider.enabled)
        {
            // Flipping isOn raises onValueChanged, which is where SoundToggle's listener runs.
            go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
        }
        else
        {
            return "no active button " + name + "\n";
        }
        // Every handled click steps one frame so its effects show.
        Host.Step();
        return "";
    }

    /// <summary>The screen as text: open screens, texts, bars, playing sounds and GUI text.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        // Only active objects are listed, in the host's scene order, and each line is printed
        // under the object's name.
        var shown = Host.SceneObjects().Where(go => go.activeInHierarchy).ToList();
        foreach (var go in shown)
        {
            foreach (var ui in go.GetComponents<BaseUI>()) text.AppendLine("[screen] " + ui.GetType().Name);
            foreach (var label in go.GetComponents<Text>()) text.AppendLine(go.name + ": " + label.text);
            foreach (var label in go.GetComponents<UILabel>()) text.AppendLine(go.name + ": " + label.text);
            foreach (var slider in go.GetComponents<Slider>()) text.AppendLine(go.name + " [" + Bar(slider.value) + "]");
            foreach (var image in go.GetComponents<Image>())
            {
                // Full or plain images are omitted, so only partly filled bars appear.
                if (image.fillAmount < 1) text.AppendLine(go.name + " [" + Bar(image.fillAmount) + "]");
            }
            foreach (var audio in go.GetComponents<AudioSource>())
            {
                if (audio.isPlaying && audio.clip != null) text.AppendLine("(sound) " + audio.clip.name);
            }
        }
        // Host GUI text lines come after all scene objects.
        foreach (var line in Host.guiText) text.AppendLine(line);
        return text.ToString();
    }

    static string Bar(float value)
    {
        // The value is printed with two decimals in invariant form, so 0.5 becomes "0.50".
        return value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
