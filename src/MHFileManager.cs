using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class MHFileManager
{
    /// <summary>
    /// True once a config file has been created from its default, which happens on the first boot.
    /// </summary>
    public static bool CreateFile { get; private set; }

    public static string PathForDocumentsFile(string filename)
    {
        return Path.Combine(Application.persistentDataPath, filename);
    }

    public static void CreateDirectory(string name)
    {
        Directory.CreateDirectory(PathForDocumentsFile(name));
    }

    /// <summary>
    /// Writes the text in the launcher's own storage format, so LibAES256.Read reads it back.
    /// </summary>
    public static void Write(string path, string text)
    {
        Singleton<LibAES256>.Instance.Write(path, text);
    }

    public static bool ProcessCheck(string name)
    {
        Process[] processes = Process.GetProcessesByName(name);
        foreach (Process process in processes)
            process.Dispose();

        return processes.Length > 0;
    }

    /// <summary>
    /// Reads Config/(name).json from the documents folder; on the first load it is created from the
    /// default in Resources/Config.
    /// </summary>
    internal static JObject LoadConfig(string name)
    {
        string path = PathForDocumentsFile("Config/" + name + ".json");
        if (!File.Exists(path))
        {
            TextAsset textAsset = Resources.Load<TextAsset>("Config/" + name);
            CreateDirectory("Config");
            File.WriteAllText(path, textAsset.text);
            CreateFile = true;
        }

        return JObject.Parse(File.ReadAllText(path));
    }

    internal static void SaveConfig(string name, JObject json)
    {
        CreateDirectory("Config");
        File.WriteAllText(PathForDocumentsFile("Config/" + name + ".json"), json.ToString());
    }
}
