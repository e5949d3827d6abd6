// Plain stand-in of the Unity player (UnityPlayer): makes the game's start scene, then runs frames and the commands read from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

// Host is also what the tests drive: Start() boots as the start command does, Run(line) runs one command, Screen() is `show`.
public static class Host
{
    static readonly Assembly Engine = typeof(GameObject).Assembly;

    static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        if (!Start()) return 0;
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("host: " + line + " failed: " + (e.InnerException ?? e).Message); }
        }
        PlayerLoop.ApplicationQuit();
        return 0;
    }

    public static bool Start()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        var game = Assembly.Load("Assembly-CSharp");
        Type launcher = game.GetType("Launcher"), follow = game.GetType("CameraFollow");
        if (launcher == null || follow == null)
        {
            Console.WriteLine("host: the game assembly has no " + (launcher == null ? "Launcher" : "CameraFollow") + " yet; nothing to run.");
            return false;
        }
        RunInitializers(game, true);

        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        var flash = new GameObject("flash");
        flash.transform.SetParent(cam.transform, false);
        var ren = flash.AddComponent<SpriteRenderer>();
        var cf = cam.AddComponent(follow);
        follow.GetField("flashRen")?.SetValue(cf, ren);
        var root = new GameObject("Launcher");
        root.SetActive(false);
        root.AddComponent(launcher);
        cam.SetActive(true);
        root.SetActive(true);
        RunInitializers(game, false);
        Frames(5);
        return true;
    }

    static void RunInitializers(Assembly game, bool beforeSceneLoad)
    {
        var methods = game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
            .Where(x => x.a != null && (x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) == beforeSceneLoad);
        foreach (var (m, _) in methods) m.Invoke(null, null);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n && !Application.quitRequested; i++) PlayerLoop.RunFrame();
    }

    public static void Run(string line)
    {
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0], arg = parts.Length > 1 ? parts[1] : "";
        switch (cmd)
        {
            case "click":
                Call("UnityEngine.EventSystems.EventSystem", "SimulateClick", Target(line.Substring(6).Trim()));
                Frames(1);
                break;
            case "drag":
                var path = string.Join(" ", parts.Skip(1).Take(parts.Length - 3));
                Call("UnityEngine.EventSystems.EventSystem", "SimulateDrag", Target(path), new Vector2(Number(parts[parts.Length - 2]), Number(parts[parts.Length - 1])));
                Frames(1);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Frames(1);
                break;
            case "axis":
                Call("UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager", "SetAxis", arg, Number(parts[2]));
                Frames(1);
                break;
            case "wait":
                Frames(Mathf.RoundToInt(Number(arg) * 60f));
                break;
            case "show":
                Console.Write(Screen());
                break;
            case "answer":
                Call("UnityEngine.AndroidJavaClass", "AnswerDialog", arg == "yes");
                Frames(1);
                break;
            default:
                Console.WriteLine("host: unknown command '" + cmd + "' (click, drag, key, axis, wait, show, answer, quit)");
                break;
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Target(string path)
    {
        var go = GameObject.Find("/" + path) ?? GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object at '" + path + "'");
        return go;
    }

    static void Call(string typeName, string method, params object[] args)
    {
        var m = Engine.GetType(typeName)?.GetMethods(BindingFlags.Static | BindingFlags.Public)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
        if (m == null) { Console.WriteLine("host: " + typeName + "." + method + " is not available yet"); return; }
        m.Invoke(null, args);
    }

    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var go in PlayerLoop.Roots()) Show(go, 0, sb);
        return sb.ToString();
    }

    static void Show(GameObject go, int depth, StringBuilder output)
    {
        if (!go.activeSelf) return;
        var sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
        foreach (var c in go.GetComponents<Component>())
        {
            string kind = Kind(c.GetType());
            if (kind == null) continue;
            var value = c.GetType().GetProperty(kind == "Image" ? "sprite" : kind == "Slider" ? "value" : "text")?.GetValue(c);
            if (kind == "Image") value = (value is UnityEngine.Object o && o ? o.name : "none") + Fill(c);
            sb.Append("  [" + kind + ": " + Convert.ToString(value, CultureInfo.InvariantCulture) + "]");
        }
        output.AppendLine(sb.ToString());
        foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, output);
    }

    // An Image shows its fill amount where it is not full (bars, cooldown masks).
    static string Fill(Component image)
    {
        var fill = (float)image.GetType().GetProperty("fillAmount").GetValue(image);
        return fill < 1f ? ", fill " + fill.ToString("0.##", CultureInfo.InvariantCulture) : "";
    }

    static string Kind(Type t)
    {
        for (; t != null; t = t.BaseType)
            switch (t.FullName)
            {
                case "UnityEngine.UI.Text": return "Text";
                case "UnityEngine.UI.Image": return "Image";
                case "UnityEngine.UI.Slider": return "Slider";
                case "TMPro.TMP_Text": case "TMPro.TextMeshProUGUI": case "TMPro.TextMeshPro": return "TextMeshPro";
                case "UnityEngine.TextMesh": return "TextMesh";
            }
        return null;
    }
}
