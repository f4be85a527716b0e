// Stand-in for the Unity player (stubs/Player): starts a program's scene, runs frames on the simulated
// clock and reads one command a line from standard input, printing what changed on screen.
//   key Return | key LeftAlt+LeftControl   keys pressed together (KeyCode names)
//   touch X Y                              a touch (mouse click) at a screen point, origin bottom left
//   sensor {"C1":...}                      a shot sensor frame, handed on where ComPort hands it (SensorData.GetData)
//   shot X Y                               the sensor frame of a shot at a screen point (ShotSensor), handed on the same way
//   arcade {U}                             an arcade keypad frame, handed on where ComPort hands it (SwitchData.GetData)
//   wait 2.5                               simulated seconds
//   focus true|false                       the window gains or loses focus
//   quit                                   the window is closed
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    private const float SettleSeconds = 0.2f;

    public static int Main(string[] args)
    {
        if (args.Length != 1 || (args[0] != "launcher" && args[0] != "game01"))
        {
            Console.Error.WriteLine("usage: Player launcher|game01   (commands on standard input)");
            return 2;
        }
        Scenes.Boot(args[0]);
        var screen = new ScreenPrinter();
        Engine.Run(SettleSeconds);
        screen.Print();

        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("  ? " + e.Message);
            }
            screen.Print();
        }
        if (!Engine.HasQuit)
        {
            Application.Quit();
            Engine.Step();
        }
        return 0;
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "key":
                Input.Press(rest.Split('+').Select(k => Enum.Parse<KeyCode>(k.Trim())).ToArray());
                break;
            case "touch":
                float[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                Input.Click(xy[0], xy[1]);
                break;
            case "sensor":
                SensorData.GetData.OnNext(rest);
                break;
            case "shot":
                float[] at = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                SensorData.GetData.OnNext(ShotSensor.Frame(at[0], at[1]));
                break;
            case "arcade":
                SwitchData.GetData.OnNext(rest);
                break;
            case "wait":
                Engine.Run(float.Parse(rest));
                return;
            case "focus":
                Engine.Focus(bool.Parse(rest));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
        Engine.Run(SettleSeconds);
    }

    /// <summary>Prints the objects shown, hidden and moved, the texts changed and the engine's events since the last print.</summary>
    private class ScreenPrinter
    {
        private readonly HashSet<int> started = new HashSet<int>();
        private readonly Dictionary<GameObject, (bool shown, string text, string path, Vector3 at)> last = new Dictionary<GameObject, (bool, string, string, Vector3)>();

        public void Print()
        {
            var now = new Dictionary<GameObject, (bool shown, string text, string path, Vector3 at)>();
            foreach (GameObject go in Engine.AllObjects().Where(g => g.transform.parent != null && g.transform.root.name == "Canvas"))
                now[go] = (go.activeInHierarchy, go.GetComponent<Text>()?.text, Path(go), go.transform.localPosition);
            List<string> gone = last.Where(e => e.Key == null && e.Value.shown).Select(e => e.Value.path).ToList();
            foreach (string path in gone.Where(p => !gone.Any(g => p.StartsWith(g + "/"))))
                Console.WriteLine("  gone " + path);
            foreach (var (go, state) in now)
            {
                bool seen = last.TryGetValue(go, out var before);
                GameObject parent = go.transform.parent.gameObject;
                bool parentChanged = now.ContainsKey(parent) && last.TryGetValue(parent, out var p) && p.shown != now[parent].shown
                    || now.ContainsKey(parent) && !last.ContainsKey(parent) && now[parent].shown;
                if (state.shown != before.shown && !parentChanged && (state.shown || seen))
                    Console.WriteLine("  " + (state.shown ? "show " : "hide ") + state.path);
                if (state.shown && !string.IsNullOrEmpty(state.text) && (state.text != before.text || !before.shown))
                    Console.WriteLine("  text " + state.path + ": " + state.text.Replace("\n", "\\n"));
                if (seen && state.shown && before.shown && (state.at.x, state.at.y) != (before.at.x, before.at.y))
                    Console.WriteLine($"  moved {state.path} to {state.at.x:0.#},{state.at.y:0.#}");
            }
            last.Clear();
            foreach (var (go, state) in now) last[go] = state;
            lock (Engine.Events)
            {
                foreach (string e in Engine.Events) Console.WriteLine("  " + e);
                Engine.Events.Clear();
            }
            PrintStartedProcesses();
        }

        /// <summary>Processes this program started (read from /proc) that are still running.</summary>
        private void PrintStartedProcesses()
        {
            if (!System.IO.Directory.Exists("/proc"))
                return;
            foreach (string dir in System.IO.Directory.GetDirectories("/proc"))
            {
                try
                {
                    string stat = System.IO.File.ReadAllText(dir + "/stat");
                    string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    int pid = int.Parse(System.IO.Path.GetFileName(dir));
                    if (int.Parse(fields[1]) == Environment.ProcessId && started.Add(pid))
                        Console.WriteLine("  process " + System.IO.File.ReadAllText(dir + "/cmdline").Replace('\0', ' ').Trim());
                }
                catch (Exception e) when (e is FormatException || e is System.IO.IOException || e is UnauthorizedAccessException)
                {
                }
            }
        }

        private static string Path(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null && t.parent != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }
    }
}
