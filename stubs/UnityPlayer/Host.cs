// Plain stand-in of the Unity player (UnityPlayer): makes the game's start scene, then runs frames and the commands read from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

// Host is also what the tests drive: Start() boots as the start command does, Run(line) runs one command, Screen() is `show`.
public static class Host
{
    static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start();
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

    public static void Start()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        RunInitializers(true);

        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        var flash = new GameObject("flash");
        flash.transform.SetParent(cam.transform, false);
        cam.AddComponent<CameraFollow>().flashRen = flash.AddComponent<SpriteRenderer>();
        var root = new GameObject("Launcher");
        root.SetActive(false);
        root.AddComponent<Launcher>();
        cam.SetActive(true);
        root.SetActive(true);
        RunInitializers(false);
        Frames(5);
    }

    // The game's [RuntimeInitializeOnLoadMethod]s of one load type (tests that make their own scene call both).
    public static void RunInitializers(bool beforeSceneLoad)
    {
        // Every load type other than BeforeSceneLoad runs in the after-scene pass. So
        // SubsystemRegistration, AfterAssembliesLoaded and BeforeSplashScreen methods run after
        // the scene's objects are activated, whereas Unity runs them before BeforeSceneLoad.
        var methods = typeof(Launcher).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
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
                EventSystem.SimulateClick(Target(line.Substring(6).Trim()));
                Frames(1);
                break;
            case "drag":
                var path = string.Join(" ", parts.Skip(1).Take(parts.Length - 3));
                EventSystem.SimulateDrag(Target(path), new Vector2(Number(parts[parts.Length - 2]), Number(parts[parts.Length - 1])));
                Frames(1);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Frames(1);
                break;
            case "axis":
                CrossPlatformInputManager.SetAxis(arg, Number(parts[2]));
                Frames(1);
                break;
            case "wait":
                // Seconds become frames at a fixed 60 per second, rounded: wait 0.5 runs 30
                // frames. The game clock moves by the fixed step whatever the real time, while a
                // Unity player advances by wall-clock time.
                Frames(Mathf.RoundToInt(Number(arg) * 60f));
                break;
            case "show":
                Console.Write(Screen());
                break;
            case "answer":
                AndroidJavaClass.AnswerDialog(arg == "yes");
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
            string shown = Shown(c);
            if (shown != null) sb.Append("  [" + shown + "]");
        }
        output.AppendLine(sb.ToString());
        foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, output);
    }

    // A text's text, an image's sprite (and its fill where not full: bars, cooldown masks), a slider's value.
    static string Shown(Component c)
    {
        switch (c)
        {
            case Text t: return "Text: " + t.text;
            case Image i:
                return "Image: " + (i.sprite ? i.sprite.name : "none")
                    + (i.fillAmount < 1f ? ", fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "");
            case Slider s: return "Slider: " + s.value.ToString(CultureInfo.InvariantCulture);
            case TextMeshProUGUI t: return "TextMeshPro: " + t.text;
            case TextMeshPro t: return "TextMeshPro: " + t.text;
            case TextMesh t: return "TextMesh: " + t.text;
            default: return null;
        }
    }
}
