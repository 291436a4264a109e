// Stand-in for the Unity player: opens the first scene, runs frames and plays typed commands
// (from standard input or a file) as the screen and the finger.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    /// <summary>
    /// Each frame moves game time by a fixed 1/30 s, whatever the wall clock did, unlike a Unity
    /// player, whose frame time follows the real time between frames.
    /// </summary>
    const float FrameTime = 1f / 30f;
    const int FramesPerCommand = 10;

    static int Main(string[] args)
    {
        EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineHost.PersistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d.Length > 0 ? d : "playerdata";
        var game = typeof(Singleton<>).Assembly;
        Type Root(string name)
        {
            var t = game.GetTypes().FirstOrDefault(x => x.Name == name);
            if (t == null) Console.WriteLine("[Player] root class " + name + " is not in the build");
            return t;
        }
        EngineHost.RegisterScene("Title", Root("TitleController"));
        EngineHost.RegisterScene("Loading", Root("LoadingController"));
        EngineHost.RegisterScene("MainLobby", Root("MainLobbyController"));
        var battleRoot = Root("SceneController");
        EngineHost.DefaultSceneRoot = _ => battleRoot;

        SceneManager.LoadScene(0);
        Run(FramesPerCommand);
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { if (!Command(line)) break; }
            catch (Exception e) { Debug.LogException(e); }
        }
        EngineHost.Quit();
        return 0;
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            // Frames run as fast as the host allows and sleep out the rest of the 1/30 s only
            // while outside work is awaited, so game time usually runs ahead of real time here; a
            // Unity player's frames keep pace with the clock.
            var start = DateTime.UtcNow;
            EngineHost.RunFrame(FrameTime);
            // While a coroutine waits on outside work (a web reply), frames keep real time so the reply can come in.
            if (EngineHost.WaitingOnOutside)
            {
                var left = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - start);
                if (left > TimeSpan.Zero) System.Threading.Thread.Sleep(left);
            }
        }
    }

    static bool Command(string line)
    {
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (cmd)
        {
            case "quit": return false;
            case "frames": Run(int.TryParse(rest, out var n) ? n : 1); return true;
            case "tree": Console.Write(Tree()); return true;
            case "screen": Console.Write(PlayerUi.Screen()); return true;
            case "scene": SceneManager.LoadScene(rest); break;
            // key NAME: the key (a KeyCode, e.g. Escape, the back key) is down for one frame.
            case "key":
                if (Enum.TryParse<KeyCode>(rest, out var key)) Input.PressKey(key);
                else Console.WriteLine("no key " + rest);
                break;
            // A finger taps once the waiting indicator (a request unanswered) is gone, as a player waits out the spinner.
            case "click": { for (int i = 0; i < 300 && WaitingIndicator.PlayIndicator; i++) Run(1); var go = Find(rest); if (go != null) PlayerUi.Click(go); break; }
            case "drag":
                {
                    // drag PATH DX DY [STEPS]: screen pixels, up positive, one step a frame (PATH may hold spaces).
                    var p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                    int k = 0;
                    while (k < 3 && k < p.Count - 1 && float.TryParse(p[p.Count - 1 - k], out _)) k++;
                    if (k < 2) { Console.WriteLine("usage: drag PATH DX DY [STEPS]"); break; }
                    var num = p.Skip(p.Count - k).Select(float.Parse).ToArray();
                    var go = Find(string.Join(" ", p.Take(p.Count - k)));
                    if (go != null) PlayerUi.Drag(go, new Vector2(num[0], num[1]), k > 2 ? (int)num[2] : 10, () => Run(1));
                    break;
                }
            case "input":
                {
                    var p = rest.Split(' ', 2);
                    // "keyboard": types on the open on-screen keyboard (TouchScreenKeyboard) and confirms it.
                    if (p[0] == "keyboard") { if (!TouchScreenKeyboard.Type(p.Length > 1 ? p[1] : "")) Console.WriteLine("no on-screen keyboard is open"); break; }
                    var go = Find(p[0]);
                    if (go != null) PlayerUi.Input(go, p.Length > 1 ? p[1] : "");
                    break;
                }
            case "send":
                {
                    var p = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    var go = p.Length >= 2 ? Find(p[0]) : null;
                    if (go != null) go.SendMessage(p[1], p.Length > 2 ? p[2] : null, SendMessageOptions.RequireReceiver);
                    else if (p.Length < 2) Console.WriteLine("usage: send PATH METHOD [ARG]");
                    break;
                }
            default: Console.WriteLine("commands: frames N, tree, screen, click PATH, drag PATH DX DY [STEPS], send PATH METHOD [ARG], input PATH|keyboard TEXT, key NAME, scene NAME, quit"); return true;
        }
        Run(FramesPerCommand);
        return true;
    }

    // A segment NAME#N (after the first) is the N-th active child of that name (from 1), e.g. the second of same-named rows.
    static GameObject Find(string path)
    {
        var parts = path.Split('/');
        int k = Array.FindIndex(parts, p => p.Contains('#'));
        var go = k < 0 ? GameObject.Find(path) : k > 0 ? GameObject.Find(string.Join("/", parts, 0, k)) : null;
        for (int i = k; k > 0 && go != null && i < parts.Length; i++)
        {
            var s = parts[i].Split('#');
            int n = s.Length > 1 && int.TryParse(s[1], out var m) ? m : 1;
            var t = go.transform.Cast<Transform>().Where(c => c.name == s[0] && c.gameObject.activeInHierarchy).Skip(n - 1).FirstOrDefault();
            go = t != null ? t.gameObject : null;
        }
        if (go == null) Console.WriteLine("no active object at " + path);
        return go;
    }

    static string Tree()
    {
        var sb = new StringBuilder();
        void Walk(Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(t.name);
            var comps = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : ""));
            if (comps.Any()) sb.Append(" [").Append(string.Join(", ", comps)).Append(']');
            sb.AppendLine();
            foreach (Transform c in t) Walk(c, depth + 1);
        }
        foreach (var name in new[] { SceneManager.GetActiveScene(), GameObjectScene() })
            foreach (var root in name.GetRootGameObjects()) Walk(root.transform, 0);
        return sb.ToString();
    }
    static Scene GameObjectScene() => SceneManager.GetSceneByName("DontDestroyOnLoad");
}
