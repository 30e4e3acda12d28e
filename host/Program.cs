// The start: a console program that plays the engine's part. It loads a level, runs frames at 60 per
// second of game time, prints what the game logs, and reads typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// Main turns the arguments into a level, data directory, platform, language and screen size,
/// starts EngineHost and reads one command a line. Command changes the input state and then runs
/// frames through Frames, while Point, Target and Project turn names into screen points.
/// </summary>
public static class Program
{
    const string Usage =
        "usage: host [--level NAME] [--platform Standalone|Editor|WebPlayer|Android] [--language LANGUAGE]\n" +
        "            [--data DIR] [--screen WxH]\n" +
        "commands (one a line on standard input): wait SECONDS | down X Y|NAME | move X Y|NAME | up |\n" +
        "  click X Y|NAME | rightclick | key KEYNAME | type TEXT | finger ID down|move|up X Y | tilt X Y Z |\n" +
        "  send OBJECT MESSAGE TEXT | rpc NAME NUMBER|true|false | where NAME | look | quit";

    /// <summary>
    /// Numbers are read and written with the invariant culture, so "0.5" means the same whatever
    /// the machine's locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// Set only by the quit command. The loop in Main tests it before it reads the next line.
    /// </summary>
    static bool quit;

    /// <summary>
    /// Returns 0 after help or a normal end, 2 for bad arguments, and 1 when the level cannot be
    /// loaded.
    /// </summary>
    static int Main(string[] args)
    {
        string level = "Startup", data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        var platform = RuntimePlatform.WindowsPlayer;
        var language = SystemLanguage.English;
        int width = 1280, height = 720;
        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                string opt = args[i];
                if (opt == "--help" || opt == "-h") { Console.WriteLine(Usage); return 0; }
                // Every option except help takes a value, so an option given last is an error.
                if (i + 1 >= args.Length) throw new ArgumentException("missing value after " + opt);
                string val = args[++i];
                switch (opt)
                {
                    case "--level": level = val; break;
                    case "--data": data = Path.GetFullPath(val); break;
                    case "--language": language = ParseEnum<SystemLanguage>(val, "language"); break;
                    case "--platform":
                        switch (val.ToLowerInvariant())
                        {
                            case "standalone": platform = RuntimePlatform.WindowsPlayer; break;
                            case "editor": platform = RuntimePlatform.WindowsEditor; break;
                            case "webplayer": platform = RuntimePlatform.WindowsWebPlayer; break;
                            case "android": platform = RuntimePlatform.Android; break;
                            default: throw new ArgumentException("unknown platform " + val + " (Standalone, Editor, WebPlayer, Android)");
                        }
                        break;
                    case "--screen":
                        // Lowercasing lets "1280X720" pass too. "800x600" gives width 800 and
                        // height 600, while "800x0" or "800" is rejected.
                        string[] wh = val.ToLowerInvariant().Split('x');
                        if (wh.Length != 2 || !int.TryParse(wh[0], out width) || !int.TryParse(wh[1], out height) || width <= 0 || height <= 0)
                            throw new ArgumentException("--screen wants WxH, e.g. 1280x720");
                        break;
                    default: throw new ArgumentException("unknown option " + opt);
                }
            }
        }
        catch (ArgumentException e) { Console.Error.WriteLine("error: " + e.Message); Console.Error.WriteLine(Usage); return 2; }

        Directory.CreateDirectory(data);
        // The log target is set before Reset and LoadLevel, so anything they log reaches the
        // console.
        EngineHost.log = line => Console.WriteLine(line);
        EngineHost.Reset(data, platform, language, width, height);
        try { EngineHost.LoadLevel(level); }
        catch (Exception e) { Console.Error.WriteLine("error: cannot load level '" + level + "': " + e.Message); return 1; }
        // A level name that LoadLevel accepts without throwing is still checked against the name
        // that was actually loaded.
        if (Application.loadedLevelName != level) { Console.Error.WriteLine("error: no level '" + level + "'"); return 1; }

        // With input from a file or pipe, each command is echoed so the output reads as a
        // transcript.
        bool echo = Console.IsInputRedirected;
        string input;
        // The loop ends on the quit command, on the game's own quit request, or at the end of
        // input.
        while (!quit && !EngineHost.quitRequested && (input = Console.ReadLine()) != null)
        {
            string line = input.Trim();
            // Blank lines and lines starting with # are skipped before the echo, so they never
            // show in the output.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (echo) Console.WriteLine("> " + line);
            // Only argument errors are reported here and the loop then goes on. Errors inside
            // frames are caught by Frames.
            try { Command(line); }
            catch (ArgumentException e) { Console.WriteLine("error: " + e.Message); }
        }
        if (EngineHost.quitRequested) Console.WriteLine("(the game quit)");
        return 0;
    }

    /// <summary>Runs one typed command (also used by the tests).</summary>
    public static void Command(string line)
    {
        int sp = line.IndexOf(' ');
        string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
        // The rest keeps its inner spaces for type, send and quoted names.
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (cmd)
        {
            case "wait":
                // If frameTime is 1/60, "wait 0.5" runs 30 frames. A wait of 0, or a negative one,
                // still runs one frame.
                float seconds = Num(a.Length == 1 ? a[0] : null, "wait SECONDS");
                Frames(Math.Max(1, (int)Math.Round(seconds / EngineHost.frameTime)));
                break;
            // The mouse is moved before the press, so the frame sees the button go down at the new
            // point.
            case "down": MouseTo(rest, cmd); EngineHost.SetMouseButton(0, true); Frames(1); break;
            case "move": MouseTo(rest, cmd); Frames(1); break;
            case "up": EngineHost.SetMouseButton(0, false); Frames(1); break;
            // A click takes two frames, one with the button down and one with it up.
            case "click":
                MouseTo(rest, cmd);
                EngineHost.SetMouseButton(0, true); Frames(1);
                EngineHost.SetMouseButton(0, false); Frames(1);
                break;
            // Uses button 1 at the current mouse position. The mouse does not move.
            case "rightclick":
                EngineHost.SetMouseButton(1, true); Frames(1);
                EngineHost.SetMouseButton(1, false); Frames(1);
                break;
            case "key":
                // All-digit names are turned away because Enum.TryParse also accepts numbers.
                if (a.Length != 1 || a[0].All(char.IsDigit)) throw new ArgumentException("key KEYNAME (a KeyCode name, e.g. Escape)");
                EngineHost.PressKey(ParseEnum<KeyCode>(a[0], "key"));
                Frames(1);
                break;
            case "type": EngineHost.TypeText(rest); Frames(1); break;
            case "finger":
                if (a.Length != 4 || !int.TryParse(a[0], out int id)) throw new ArgumentException("finger ID down|move|up X Y");
                TouchPhase phase = a[1].ToLowerInvariant() switch
                {
                    "down" => TouchPhase.Began, "move" => TouchPhase.Moved, "up" => TouchPhase.Ended,
                    _ => throw new ArgumentException("finger ID down|move|up X Y"),
                };
                EngineHost.SetTouch(id, phase, Num(a[2], "finger X"), Num(a[3], "finger Y"));
                Frames(1);
                break;
            case "tilt":
                if (a.Length != 3) throw new ArgumentException("tilt X Y Z");
                EngineHost.SetAcceleration(new Vector3(Num(a[0], "tilt X"), Num(a[1], "tilt Y"), Num(a[2], "tilt Z")));
                Frames(1);
                break;
            case "send":
                // Splitting into at most three parts keeps the spaces in the text, so "send Door
                // SetLabel Big Red" passes "Big Red".
                string[] m = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (m.Length != 3) throw new ArgumentException("send OBJECT MESSAGE TEXT");
                GameObject receiver = GameObject.Find(m[0]);
                // Unity's bool conversion is false for an object that is null or destroyed.
                if (!receiver) throw new ArgumentException("no object named '" + m[0] + "'");
                receiver.SendMessage(m[1], m[2].Trim());
                Frames(1);
                break;
            case "rpc":
                if (a.Length != 2) throw new ArgumentException("rpc NAME NUMBER|true|false");
                // true or false, in any case, is tried before a number, so the value sent is a
                // bool or a float.
                object value = bool.TryParse(a[1], out bool check) ? check : Num(a[1], "rpc value");
                Console.WriteLine(a[0] + ": taken by " + Network.ReceiveRPC(a[0], value) + " script(s)");
                Frames(1);
                break;
            case "where":
                // Runs no frame. It only prints where the name is right now.
                Vector3 p = Point(rest, cmd);
                Console.WriteLine(Unquote(rest) + ": " + Fmt(p.x) + " " + Fmt(p.y));
                break;
            case "look": Look(); break;
            case "quit": quit = true; break;
            default: throw new ArgumentException("unknown command '" + cmd + "' (wait, down, move, up, click, rightclick, key, type, finger, tilt, send, rpc, where, look, quit)");
        }
    }

    static void Frames(int n)
    {
        // Stops early once the game asks to quit. A frame that throws is printed, and the
        // remaining frames still run.
        for (int i = 0; i < n && !EngineHost.quitRequested; i++)
        {
            try { EngineHost.Step(); }
            catch (Exception e) { Console.WriteLine("exception in frame: " + e); }
        }
    }

    static void MouseTo(string rest, string cmd)
    {
        Vector3 p = Point(rest, cmd);
        EngineHost.SetMousePosition(p.x, p.y);
    }

    /// <summary>"X Y" as given, or the centre of the GUI button or text field NAME, or the screen point of the object NAME.</summary>
    static Vector3 Point(string rest, string cmd)
    {
        string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Two numbers are read as coordinates first. A quoted "\"1 2\"" fails to parse as numbers
        // and is looked up as the name 1 2.
        if (a.Length == 2 && float.TryParse(a[0], NumberStyles.Float, Inv, out float x) && float.TryParse(a[1], NumberStyles.Float, Inv, out float y))
            return new Vector3(x, y, 0);
        string name = Unquote(rest);
        if (name.Length == 0) throw new ArgumentException(cmd + (cmd == "where" ? " NAME" : " X Y|NAME"));
        // The active objects are collected once and then used for both passes.
        var objects = UObject.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g && g.activeInHierarchy).ToList();
        // The exact-case pass comes first and then a case-blind one. In each pass GUI rects win
        // over objects.
        foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            foreach (var gui in EngineHost.guiRects)
                if (string.Equals(gui.Key, name, cmp)) return new Vector3(gui.Value.center.x, Screen.height - gui.Value.center.y, 0);
            var matches = objects.Where(g => string.Equals(g.name, name, cmp)
                || (g.GetComponent<TextMesh>() is TextMesh tm && string.Equals(Flat(tm.text), name, cmp))).ToList();
            if (matches.Count == 0) continue;
            foreach (GameObject g in matches)
                if (Project(Target(g, out int layer), layer, out Vector3 screen, out _)) return screen;
            // An object that matches but that no camera sees ends the search, and the case-blind
            // pass is then not tried.
            throw new ArgumentException("'" + name + "' is found but no enabled camera sees it");
        }
        throw new ArgumentException("no object or text named '" + name + "'");
    }

    /// <summary>The centre of the collider on or nearest under the object, else its position.</summary>
    static Vector3 Target(GameObject g, out int layer)
    {
        Collider c = g.GetComponent<Collider>();
        // The `x =>` check skips destroyed colliders. The layer comes from the object that has the
        // collider, so camera culling tests that part.
        if (!c) c = g.GetComponentsInChildren<Collider>().FirstOrDefault(x => x);
        layer = c ? c.gameObject.layer : g.layer;
        return c ? c.bounds.center : g.transform.position;
    }

    /// <summary>Screen point through the enabled camera of highest depth that sees the world point.</summary>
    static bool Project(Vector3 world, int layer, out Vector3 screen, out Camera seenBy)
    {
        screen = Vector3.zero; seenBy = null;
        // Cameras are tried from the highest depth down, so the camera drawn on top reports the
        // point.
        foreach (Camera cam in Cameras().OrderByDescending(c => c.depth))
        {
            // A camera skips layers missing from its culling mask. Layer 8, for example, is bit
            // 256.
            if ((cam.cullingMask & (1 << layer)) == 0) continue;
            Vector3 s = cam.WorldToScreenPoint(world);
            // A positive z means the point is in front of the camera. x and y must lie inside the
            // screen, edges included.
            if (s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height)
            {
                screen = s; seenBy = cam; return true;
            }
        }
        return false;
    }

    static List<Camera> Cameras() =>
        UObject.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c && c.enabled && c.gameObject.activeInHierarchy).ToList();

    static void Look()
    {
        Console.WriteLine("on screen:");
        foreach (string line in OnScreen()) Console.WriteLine("  " + line);
    }

    /// <summary>What `look` prints: visible texts top to bottom, GUI texts, the fog, enabled cameras.</summary>
    public static List<string> OnScreen()
    {
        var lines = new List<string>();
        var texts = new List<(Vector3 at, string text)>();
        foreach (TextMesh tm in UObject.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>())
        {
            // Destroyed, inactive and empty text meshes are skipped.
            if (!tm || !tm.gameObject.activeInHierarchy || string.IsNullOrEmpty(tm.text)) continue;
            Renderer r = tm.GetComponent<Renderer>();
            // A text with no renderer still counts. Only a renderer that is disabled hides it.
            if (r && !r.enabled) continue;
            if (Project(tm.transform.position, tm.gameObject.layer, out Vector3 s, out _)) texts.Add((s, Flat(tm.text)));
        }
        // Texts are listed from the top down. y is rounded, so texts at 300.2 and 299.8 share a
        // row and are ordered by x.
        foreach (var t in texts.OrderByDescending(t => Math.Round(t.at.y)).ThenBy(t => t.at.x))
            lines.Add("text: " + t.text + "  (" + Fmt(t.at.x) + " " + Fmt(t.at.y) + ")");
        // A null list gives no gui lines.
        foreach (string g in EngineHost.guiTexts ?? new List<string>())
            lines.Add("gui: " + Flat(g));
        lines.Add("fog: " + (RenderSettings.fog ? "on" : "off"));
        // Here cameras are listed by ascending depth, the opposite of the order Project tries them
        // in.
        lines.Add("cameras: " + string.Join(", ", Cameras().OrderBy(c => c.depth).Select(c => c.name)));
        return lines;
    }

    /// <summary>
    /// Null becomes "", and "Score\r\n10" becomes "Score 10".
    /// </summary>
    static string Flat(string s) => (s ?? "").Replace("\r", "").Replace("\n", " ").Trim();
    /// <summary>
    /// Quotes are removed only when they stand at both ends. A lone quote stays.
    /// </summary>
    static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
    /// <summary>
    /// At most one decimal: 12.34 prints "12.3" and 5 prints "5".
    /// </summary>
    static string Fmt(float v) => v.ToString("0.#", Inv);

    static float Num(string s, string what)
    {
        // Null stands for a wrong argument count. The message names the value that was expected.
        if (s == null || !float.TryParse(s, NumberStyles.Float, Inv, out float v)) throw new ArgumentException(what + ": a number is wanted");
        return v;
    }

    static T ParseEnum<T>(string s, string what) where T : struct, Enum
    {
        // Matching ignores case. IsDefined turns away numbers and combinations that are not a
        // named value.
        if (Enum.TryParse(s, true, out T v) && Enum.IsDefined(typeof(T), v)) return v;
        throw new ArgumentException("unknown " + what + " '" + s + "'");
    }
}
