using Newtonsoft.Json.Linq;

/// <summary>
/// The launcher's registration and package lists: "checkFile" (product registered), "checkPass"
/// (login passed), "checkPcbSerial", "basepackage" and "checkpackage" (arrays of {name}).
/// </summary>
public class ATSConfig : SingletonA<ATSConfig>
{
    public JObject m_json;

    private ATSConfig()
    {
        Load();
    }

    public void Load()
    {
        m_json = MHFileManager.LoadConfig("atsconfig");
    }

    public void Save()
    {
        MHFileManager.SaveConfig("atsconfig", m_json);
    }

    public void Replace(string json)
    {
        m_json = JObject.Parse(json);
    }

    public bool GetValueBool(string key)
    {
        return (bool)m_json[key];
    }

    public string GetValueString(string key)
    {
        return (string)m_json[key];
    }
}
