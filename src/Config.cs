using Newtonsoft.Json.Linq;

/// <summary>
/// The cabinet's settings, written by the launcher and read by the games: "type" (screen 0 to 3),
/// "SB" (sensor mounted from the back), "effectvolume" (0 to 100), "shotpointsize", "subtype".
/// </summary>
public class Config : SingletonA<Config>
{
    public JObject m_json;

    private Config()
    {
        Load();
    }

    public void Load()
    {
        m_json = MHFileManager.LoadConfig("config");
    }

    public void Save()
    {
        MHFileManager.SaveConfig("config", m_json);
    }

    public int GetValueInt(string key)
    {
        return (int)m_json[key];
    }

    public bool GetValueBool(string key)
    {
        return (bool)m_json[key];
    }
}
