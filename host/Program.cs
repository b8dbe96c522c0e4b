// The start: does Unity's part for this headless build. It builds the first scene's objects (or the one component
// that --scene names), runs the frame loop and reads commands from standard input (see README.md).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using RennoTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the headless run. Main builds the starting objects, then turns each line of standard
/// input into a simulated touch, typed text, key press or wait, and most commands end by running
/// EngineLoop so the game can react before the next line is read.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // --scene X looks up a type with FindType. When Scenes/<Name>.txt exists under streaming
        // assets, that name is built as a scene; otherwise a bare GameObject carrying just that
        // component is made. If --scene is the last argument, OutGameScene is built instead.
        int scene = Array.IndexOf(args, "--scene");
        if (scene >= 0 && scene + 1 < args.Length)
        {
            Type type = FindType(args[scene + 1]);
            if (type == null)
            {
                Console.WriteLine("no component named " + args[scene + 1]);
                // Exit code 2 means the --scene name matched no type in this assembly, and the
                // command loop never starts.
                return 2;
            }
            if (System.IO.File.Exists(Application.streamingAssetsPath + "/Scenes/" + type.Name + ".txt"))
                BuildScene(type.Name);
            else
                new GameObject(type.Name).AddComponent(type);
        }
        else
        {
            BuildScene("OutGameScene");
        }

        string line;
        // Reading stops at the end of input or once the game has asked to quit, and both paths end
        // in EngineLoop.Quit with exit code 0.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // The line splits into at most two parts: the command word and the rest of the line
            // kept whole, so names and typed text may contain spaces. Blank lines and lines
            // starting with # are skipped without an echo.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            string rest = words.Length > 1 ? words[1] : "";
            // Every accepted line, unknown commands included, is echoed with a "> " prefix before
            // its own output, so a transcript pairs each result with its command.
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                // wait parses its seconds with the invariant culture, so "0.5" reads the same in
                // any locale. tap, hold, key and a successful type each add their own 0.1-second
                // run.
                case "wait": EngineLoop.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "tap": Tap(rest); break;
                case "hold": Hold(rest); break;
                case "type": TypeText(rest); break;
                // The KeyCode name is matched ignoring case, so "escape" and "Escape" give the
                // same key.
                case "key": Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); EngineLoop.Run(0.1f); break;
                case "show": Show(); break;
                // quit returns at once, without reading any further input.
                case "quit": EngineLoop.Quit(); return 0;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        EngineLoop.Quit();
        return 0;
    }

    /// <summary>A scene (the first is "OutGameScene"): its objects come from the plain view of that name.</summary>
    static void BuildScene(string name)
    {
        // The Scenes bundle's prefab of that name is instantiated, each of its children is lifted
        // to the scene root, and the holder is destroyed, so the scene's objects end up as root
        // objects.
        AssetBundle sceneBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/Scenes");
        GameObject holder = UnityEngine.Object.Instantiate(sceneBundle.LoadAsset<GameObject>(name));
        // ToList copies the children first, because reparenting them changes the collection being
        // enumerated.
        foreach (Transform root in holder.transform.Cast<Transform>().ToList())
            root.SetParent(null, false);
        UnityEngine.Object.Destroy(holder);
        // One frame is run so the new objects get an update before the first command is read.
        EngineLoop.Frame();
    }

    static Type FindType(string name)
    {
        // Slashes become dots, so "Ns/Type" can name "Ns.Type". Either the full name or the short
        // name matches, and the first match GetTypes yields wins.
        name = name.Replace('/', '.');
        return typeof(Program).Assembly.GetTypes().FirstOrDefault(t => t.FullName == name || t.Name == name);
    }

    /// <summary>The active object named NAME (or ending in the path NAME) that a touch would hit: on the topmost canvas, the last
    /// one drawn, or with NAME#N the N-th of them in hierarchy order (rows of a list share a name).</summary>
    static GameObject FindActive(string name)
    {
        // NAME#N: when the text after the last # parses as an integer, N is kept and removed from
        // the name. Otherwise the whole string, # included, is the name and nth stays 0. A # in
        // first position is never read as a suffix.
        int hash = name.LastIndexOf('#'), nth = 0;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
            name = name.Substring(0, hash);
        // Active objects match by exact name or by a path ending in /NAME. They are grouped by the
        // sortingOrder of their nearest Canvas (0 when there is none), and only the highest group
        // is kept, sorted into hierarchy order. For example, a button under a canvas of order 5
        // beats one under order 0.
        var found = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && (t.name == name || Path(t).EndsWith("/" + name)))
            .GroupBy(t => t.GetComponentInParent<Canvas>() is Canvas c && c ? c.sortingOrder : 0)
            .OrderBy(g => g.Key).Select(g => g.OrderBy(Order, StringComparer.Ordinal).ToList()).LastOrDefault();
        if (found == null)
            return null;
        // Without #N, the last object in hierarchy order is taken. #N counts from 1, so Row#2 is
        // the second row, and an N past the end gives null.
        return (nth > 0 ? found.ElementAtOrDefault(nth - 1) : found.Last())?.gameObject;
    }

    static string Order(Transform t)
    {
        // Each ancestor's sibling index is added as five zero-padded digits, root first, so
        // ordinal string order follows depth-first hierarchy order. For example, index 3 under a
        // root child at index 1 gives "0000100003".
        return t.parent == null ? "" : Order(t.parent) + t.parent.Cast<Transform>().ToList().IndexOf(t).ToString("D5");
    }

    static string Path(Transform t)
    {
        // Names are joined with slashes from the root down, as in "Canvas/Panel/OkButton", which
        // FindActive compares by suffix.
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static void Tap(string name)
    {
        // A found object gets the tap through the EventSystem; otherwise the name is offered to
        // GUI.SimulateTap. A message is printed only when neither takes the tap.
        GameObject target = FindActive(name);
        if (target != null)
            EventSystem.SimulateTap(target);
        else if (!GUI.SimulateTap(name))
            Console.WriteLine("nothing to tap: " + name);
        EngineLoop.Run(0.1f);
    }

    /// <summary>hold NAME S: press NAME as a touch that stays down, run S seconds of game time, then release it.</summary>
    static void Hold(string rest)
    {
        // The seconds come after the last space, so the name may contain spaces: "hold Jump Button
        // 1.5" holds "Jump Button" for 1.5 seconds.
        int space = rest.LastIndexOf(' ');
        GameObject target = FindActive(rest.Substring(0, space));
        // SimulatePress returns the object that took the press, or null when none did. After the
        // hold, that object is passed to SimulateRelease together with the target.
        GameObject press = EventSystem.SimulatePress(target);
        if (press == null)
            Console.WriteLine("nothing to hold: " + rest.Substring(0, space));
        // The touch stays down while this much game time runs.
        EngineLoop.Run(float.Parse(rest.Substring(space + 1), System.Globalization.CultureInfo.InvariantCulture));
        EventSystem.SimulateRelease(target, press);
        EngineLoop.Run(0.1f);
    }

    static void TypeText(string rest)
    {
        // Only the first space splits the line. The first word names the field and everything
        // after it, spaces included, becomes the text; with no text the field is cleared.
        string[] words = rest.Split(' ', 2);
        // FindActive runs twice here: once for Unity's implicit object test and once to read the
        // InputField.
        InputField field = FindActive(words[0]) ? FindActive(words[0]).GetComponent<InputField>() : null;
        if (field == null)
        {
            Console.WriteLine("no input field: " + words[0]);
            return;
        }
        field.text = words.Length > 1 ? words[1] : "";
        // onEndEdit is invoked by hand with the new text, so listeners that act when editing ends
        // run as if the user had submitted.
        field.onEndEdit.Invoke(field.text);
        EngineLoop.Run(0.1f);
    }

    static void Show()
    {
        // With no StageMgr present, the texts under every root object are printed instead.
        StageMgr stages = UnityEngine.Object.FindObjectOfType<StageMgr>();
        if (stages == null)
        {
            PrintTexts(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject));
            return;
        }
        // StageMgr's private stackPopup is read through reflection, along with each entry's public
        // "name" field. Reverse flips the collection's enumeration order before printing.
        var popups = ((IEnumerable)typeof(StageMgr).GetField("stackPopup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stages))
            .Cast<object>().Select(p => (string)p.GetType().GetField("name").GetValue(p)).Reverse().ToList();
        Console.WriteLine("stage: " + stages.CurStageName);
        Console.WriteLine("popups: " + string.Join(", ", popups));
        // Texts print for the current stage and then for each popup. Distinct drops repeated
        // names, and names whose GetStageObj is null are skipped.
        PrintTexts(new[] { stages.CurStageName }.Concat(popups).Distinct().Select(stages.GetStageObj).Where(o => o != null));
    }

    static void PrintTexts(System.Collections.Generic.IEnumerable<GameObject> roots)
    {
        // Only texts active in the hierarchy are listed, each as "name: text".
        foreach (GameObject root in roots)
            foreach (Text text in root.GetComponentsInChildren<Text>(false))
                Console.WriteLine(text.name + ": " + text.text);
    }
}
