/*
 * Boots a named program into a fresh temporary data folder, feeds it typed commands through
 * Program.Run, and finds scene objects by their slash path below the topmost parent; TakeEvents
 * drains what the engine recorded.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    /// <summary>Starts a program as the player does and plays typed input into it.</summary>
    public static class Cabinet
    {
        public static string DataPath { get; private set; }

        /// <summary>
        /// DataPath is shared by all tests, so the previous boot's folder is deleted first. Config
        /// is created before prepare runs so that a settings file can be written ahead of
        /// Scenes.Boot, and the 0.2 s run lets the startup frames pass.
        /// </summary>
        public static void Boot(string program, Action<string> prepare = null)
        {
            if (DataPath != null)
                Directory.Delete(DataPath, true);
            DataPath = Path.Combine(Path.GetTempPath(), "cabinet-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(DataPath, "Config"));
            prepare?.Invoke(DataPath);
            Scenes.Boot(program, DataPath);
            Engine.Run(0.2f);
        }

        public static void Do(string command)
        {
            Program.Run(command);
        }

        /// <summary>The object at a path under the Canvas, e.g. "ShooterPanel/Ver Text".</summary>
        public static GameObject Get(string path) =>
            Engine.AllObjects().FirstOrDefault(g => g.transform.parent != null && PathOf(g) == path);

        public static bool Shown(string path) => Get(path)?.activeInHierarchy == true;

        public static string Text(string path) => Get(path).GetComponent<Text>().text;

        public static string[] TakeEvents()
        {
            lock (Engine.Events)
            {
                string[] events = Engine.Events.ToArray();
                Engine.Events.Clear();
                return events;
            }
        }

        /// <summary>
        /// The loop stops before the topmost ancestor, so an object under Canvas/ShooterPanel gives
        /// "ShooterPanel/Ver Text" without the root's name.
        /// </summary>
        private static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null && t.parent != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }
    }
}
