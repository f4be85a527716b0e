using Newtonsoft.Json.Linq;

/// <summary>
/// A game's own settings file; per-target values are arrays indexed by the target.
/// </summary>
public class Setting : SingletonA<Setting>
{
    private JObject m_json;
    private string m_sName;

    private Setting()
    {
    }

    /// <summary>
    /// The name is kept so Save writes back to the same file.
    /// </summary>
    public void Load(string name)
    {
        m_sName = name;
        m_json = MHFileManager.LoadConfig(name);
    }

    public void Save()
    {
        MHFileManager.SaveConfig(m_sName, m_json);
    }

    public int GetValueInt(string key)
    {
        // A missing key or a value of another type makes the cast throw rather than give 0.
        return (int)m_json[key];
    }

    public int GetValueInt(string key, int index)
    {
        // The value must be an array: a key holding [3, 5] gives 5 for index 1.
        return (int)m_json[key][index];
    }

    public bool GetValueBool(string key)
    {
        return (bool)m_json[key];
    }

    public bool GetValueBool(string key, int index)
    {
        return (bool)m_json[key][index];
    }

    public float GetValueFloat(string key)
    {
        return (float)m_json[key];
    }

    public void SetObjectValue(string key, object value)
    {
        m_json[key] = JToken.FromObject(value);
    }

    public void SetArrayValue(string key, int index, object value)
    {
        // Replaces an element in place; the index must lie within the array, which does not grow.
        m_json[key][index] = JToken.FromObject(value);
    }
}
