/*
 * Shows and hides the settings panel and passes its content to GameSettingPage. StartA must run
 * first to find the panel; StartShow then resets the page and result and activates the panel, and
 * Close restores the listener volume and hides it. Save writes the game settings into Config,
 * saves Config, then reloads Warning and feeds its json to NewMath.
 */
using UnityEngine;
using static LauncherMainScript;

public class LauncherUISettingPage : Singleton<LauncherUISettingPage>
{
    // Panel
    private GameObject _objSettingPanel;

    // Value
    private int m_nRet;
    public int _nPage
    {
        get;
        private set;
    }

    // Object. Common

    public string SelectColor = "BFFF55FF";

    //objectEnumerater
    private GameObject[] _objSelects;

    public void StartA()
    {
        _objSettingPanel = GameObject.Find("Setting Panel");
        _objSettingPanel.transform.localPosition = Vector3.zero;

        Singleton<GameSettingPage>.Instance.StartA();
    }

    public void ChangePage(int n)
    {
        _nPage = n;
    }

    public void SelectTitle(int page, bool select)
    {
    }

    public void SelectSaveButton(bool isOn)
    {
        _objSelects[2].SetActive(isOn);
    }

    public void SelectButton(int index)
    {
        UnselectButton();

        _objSelects[index].SetActive(true);
    }

    public void StartShow()
    {
        m_nRet = 0;

        _nPage = 0;

        SetActive(true);

        Singleton<GameSettingPage>.Instance.StartShow();
    }

    /// <summary>
    /// Activating runs the registration check and records the state to return to. With the default
    /// NONE, that is the current LauncherMainScript.eGAME_STATE; otherwise it is eReturnState.
    /// Deactivating only hides the panel.
    /// </summary>
    public void SetActive(bool bIsActive, GAME_STATE eReturnState = GAME_STATE.NONE)
    {
        if (bIsActive)
        {
            Singleton<GameSettingPage>.Instance.CheckRegistration();

            if (eReturnState == GAME_STATE.NONE)
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
            else
                Singleton<LauncherUINoticePage>.Instance.SetLastState(eReturnState);
        }

        _objSettingPanel.SetActive(bIsActive);
    }

    public bool GetActive()
    {
        return _objSettingPanel.activeSelf;
    }

    public void Close()
    {
        InputDisplay.Instance.Clear();

        Singleton<GameSettingPage>.Instance.Close();

        // The stored value is a percentage, so 80 gives a volume of 0.8.
        AudioListener.volume = Config.Instance.GetValueInt("effectvolume") * 0.01f;
        SetActive(false);

        m_nRet = 0;
    }

    public void Save()
    {
        // Game settings go into Config first so that Config.Save includes them. Warning reloads
        // afterward so NewMath gets the new data.
        Singleton<GameSettingPage>.Instance.SaveGameConfig();
        Config.Instance.Save();
        
        Warning.Instance.Load();
        NewMath.Instance.SetMathConfig(Warning.Instance.m_json);
    }

    public void UnselectButton()
    {
        // Hides the first three select objects, so SelectButton leaves only one of them shown.
        for (int i = 0; i < 3; i++)
            _objSelects[i].SetActive(false);
    }

    public void SetProc(int n)
    {
        m_nRet = n;
    }

    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Reads the string as RRGGBBAA pairs, so "FF001FFF" gives 255, 0, 31, 255. Fewer than eight
    /// characters or a non-hex pair makes Substring or byte.Parse throw.
    /// </summary>
    public Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r, g, b, a);
    }
}
