// Reads the typed commands of the example program, one a line, and runs frames between them on
// the engine stand-in.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Session
{
    /// <summary>
    /// Set by the first Register call, so any later call returns at once instead of adding each
    /// scene to Host a second time.
    /// </summary>
    private static bool registered;
    private readonly TextWriter output;

    public Session(TextWriter output) { this.output = output; }

    /// <summary>The scenes in build order; "studio" (the old studio) is started by name only.</summary>
    public static void Register()
    {
        if (registered) return;
        registered = true;
        Host.AddScene("hub", Hub.Scene);
        Host.AddScene("intro", Intro.Scene);
        Host.AddScene("level_1", Levels.Level1);
        Host.AddScene("level_2", Levels.Level2);
        Host.AddScene("studio", OldStudio.Scene);
    }

    /// <summary>
    /// Run prints this for any first word it does not know.
    /// </summary>
    public const string Help = "commands: frames N | press Jump|Attack|Camera | key Escape | hold Horizontal|Vertical VALUE FRAMES"
        + " | tap | click PATH | slide PATH VALUE | drag DX DY | stick DX DY FRAMES | show | quit";

    /// <summary>Runs one command; false once the game has quit.</summary>
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // A blank line or one starting with # runs no frame and only reports whether the game is
        // quitting.
        if (words.Length == 0 || words[0].StartsWith("#")) return !Host.Quitting;
        // Holds everything after the command word with its inner spaces kept, so paths whose names
        // contain spaces, such as "Coin Icon", still work.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "frames": Host.Frames(int.Parse(words[1])); break;
            case "press": Host.PressButton(words[1]); Host.Frame(); break;
            // Enum.Parse is case-sensitive, so the word must match a KeyCode name exactly, such as
            // Escape, or it throws.
            case "key": Host.PressKey((KeyCode)System.Enum.Parse(typeof(KeyCode), words[1])); Host.Frame(); break;
            // Sets the axis, runs the frames, then puts it back to 0: "hold Horizontal 1 30" gives
            // 30 frames at 1 and leaves the axis released.
            case "hold":
                Host.HoldAxis(words[1], Number(words[2]));
                Host.Frames(int.Parse(words[3]));
                Host.HoldAxis(words[1], 0f);
                break;
            case "tap": Host.Touch(new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width / 2, Screen.height / 2) }); Host.Frame(); break;
            case "click": Click(rest); break;
            case "slide":
                // Splitting at the last space lets the path contain spaces: "slide Canvas/Music
                // Volume 0.3" gives the path "Canvas/Music Volume" and the value 0.3.
                int space = rest.LastIndexOf(' ');
                Slider slider = Find(rest.Substring(0, space))?.GetComponent<Slider>();
                if (slider != null) { Host.Event(() => slider.value = Number(rest.Substring(space + 1))); Host.Frame(); }
                else output.WriteLine("no slider at " + rest.Substring(0, space));
                break;
            case "drag":
                // Only the first TouchButton of type CameraDrag gets the delta; with none found
                // the frame still runs and nothing is printed.
                TouchButton area = Object.FindObjectsOfType<TouchButton>().FirstOrDefault(b => b.type == TouchButton.ButtonType.CameraDrag);
                if (area != null) Host.Event(() => area.OnDrag(new PointerEventData { delta = new Vector2(Number(words[1]), Number(words[2])) }));
                Host.Frame();
                break;
            case "stick":
                Joystick stick = Object.FindObjectsOfType<Joystick>().FirstOrDefault();
                if (stick == null) { output.WriteLine("not shown: the stick"); break; }
                // The same press is used for down and up, so the stick is held at its own position
                // plus (DX, DY) for the given number of frames.
                var press = new PointerEventData { position = (Vector2)stick.transform.position + new Vector2(Number(words[1]), Number(words[2])) };
                Host.Event(() => stick.OnPointerDown(press));
                Host.Frames(int.Parse(words[3]));
                Host.Event(() => stick.OnPointerUp(press));
                Host.Frame();
                break;
            case "show": Show(); break;
            case "quit": Application.Quit(); break;
            default: output.WriteLine(Help); break;
        }
        return !Host.Quitting;
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse with a dot whatever the machine's locale.
    /// </summary>
    private static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    private GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        // An object that exists but is inactive in the hierarchy counts as not shown; for slide
        // this prints this line and then "no slider at" as well.
        if (go == null || !go.activeInHierarchy) { output.WriteLine("not shown: " + path); return null; }
        return go;
    }

    private void Click(string path)
    {
        GameObject go = Find(path);
        if (go == null) return;
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        // A Button wins over a Toggle on the same object; a disabled button still lets a frame
        // run, while nothing to click returns without one.
        if (button != null && !button.interactable) output.WriteLine("not usable now: " + path);
        else if (button != null) Host.Event(button.onClick.Invoke);
        else if (toggle != null) Host.Event(() => toggle.isOn = !toggle.isOn);
        else { output.WriteLine("nothing to click at " + path); return; }
        Host.Frame();
    }

    /// <summary>
    /// Joins names from the root down, for example "Canvas/Equip/Text".
    /// </summary>
    public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    public void Show()
    {
        output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        if (PlayerController.playerT) output.WriteLine("player: " + PlayerController.playerT.position);
        foreach (GameObject go in Host.Objects.Where(g => g.activeInHierarchy))
        {
            Text text = go.GetComponent<Text>();
            // Empty texts are skipped, and line breaks become " / " so each text stays on one
            // output line.
            if (text != null && text.text != "") output.WriteLine(PathOf(go.transform) + ": " + text.text.Replace("\n", " / "));
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null && mesh.text != "") output.WriteLine(PathOf(go.transform) + ": " + mesh.text.Replace("\n", " / "));
        }
        // These are the texts passed to GUI.Label, which only collects them.
        foreach (string label in GUI.Labels) output.WriteLine("label: " + label);
    }
}
