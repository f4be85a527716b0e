using Newtonsoft.Json.Linq;

/// <summary>
/// The sensor's settings: the geometry and offset that NewMath.SetMathConfig hands to the sensor
/// math, and "key", the key the sensor last reported for itself.
/// </summary>
public class Warning : SingletonA<Warning>
{
    public JObject m_json;

    private Warning()
    {
        Load();
    }

    public void Load()
    {
        m_json = MHFileManager.LoadConfig("warning");
    }

    /// <summary>
    /// Keeps the key of the sensor's reply to the type query; a new key is saved.
    /// </summary>
    public void CheckSensorData(string value)
    {
        if (value.Equals((string)m_json["key"]))
            return;

        m_json["key"] = value;
        MHFileManager.SaveConfig("warning", m_json);
    }
}
