using Newtonsoft.Json.Linq;

/// <summary>
/// The launcher's config as the sensor math reads it: the screen in inches, whether the sensor is
/// mounted from the back, and the whole config.
/// </summary>
public class SettingPage : Singleton<SettingPage>
{
    public int Type => AppManager.ScreenTypeConv(SingletonA<Config>.Instance.GetValueInt("type"));

    public bool Back => SingletonA<Config>.Instance.GetValueBool("SB");

    public JObject jsonConfig => SingletonA<Config>.Instance.m_json;
}
