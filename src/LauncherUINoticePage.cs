using UnityEngine;
using UnityEngine.UI;
using static LauncherMainScript;

/// <summary>
/// A notice over the launcher: OK (type 0) or Yes/No (type 1). While shown the launcher state is
/// NOTICE; closing returns to the last state and shows that state's page again. The callback gets
/// 10 for OK, 11 for Yes and 12 for No.
/// </summary>
public class LauncherUINoticePage : Singleton<LauncherUINoticePage>
{
    public delegate void OnCallbackRet(int nRet);

    // Panel
    private GameObject m_goNoticePanel;

    private Text m_txtNotice;
    private GameObject m_goOKButton;
    private GameObject m_goYesButton;
    private GameObject m_goNoButton;

    // Value
    private int m_nRet;
    private int m_nButtonType;
    private int m_nSelect;
    private bool m_bIsUpdate;
    private bool m_bIsShow;
    private GAME_STATE m_eLastState = GAME_STATE.COMMANDPOST;
    private OnCallbackRet m_callbackRetEnded;

    private string strNetworkError = "NETWORK ERROR.\nPLEASE CHECK THE NETWORK CONNECTION.";

    public void StartA()
    {
        m_goNoticePanel = GameObject.Find("NoticePanel");
        m_goNoticePanel.transform.localPosition = Vector3.zero;

        m_txtNotice = m_goNoticePanel.transform.Find("Notice Text").GetComponent<Text>();
        m_goOKButton = m_goNoticePanel.transform.Find("OK Button").gameObject;
        m_goYesButton = m_goNoticePanel.transform.Find("Yes Button").gameObject;
        m_goNoButton = m_goNoticePanel.transform.Find("No Button").gameObject;
    }

    /// <summary>
    /// bIsUpdate marks the update question, whose Yes starts the update. The state shown before
    /// stays the one to return to, even when a second notice replaces the first.
    /// </summary>
    public void StartShow(bool bIsUpdate)
    {
        m_nRet = 0;
        m_bIsUpdate = bIsUpdate;
        m_callbackRetEnded = null;

        SetLastState(LauncherMainScript.eGAME_STATE);
        LauncherMainScript.eGAME_STATE = GAME_STATE.NOTICE;

        m_bIsShow = true;
        m_goNoticePanel.SetActive(true);
        SetNoticeButton(0);
    }

    public void SetNoticeText(string sText)
    {
        m_txtNotice.text = sText;
    }

    public void SetNoticeButton(int nType)
    {
        m_nButtonType = nType;
        m_goOKButton.SetActive(nType == 0);
        m_goYesButton.SetActive(nType == 1);
        m_goNoButton.SetActive(nType == 1);

        SelectButton(0);
    }

    /// <summary>
    /// NOTICE itself is never a state to return to.
    /// </summary>
    public void SetLastState(GAME_STATE eState)
    {
        if (eState != GAME_STATE.NOTICE)
            m_eLastState = eState;
    }

    public void SetCallbackRetEnded(OnCallbackRet callback)
    {
        m_callbackRetEnded = callback;
    }

    public void NetworkError()
    {
        StartShow(false);
        SetNoticeText(strNetworkError);
        SetNoticeButton(0);
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goNoticePanel.activeInHierarchy)
            return false;

        GameObject hit = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (hit == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }

        if (hit == m_goOKButton)
            Select(10);
        else if (hit == m_goYesButton)
            Select(11);
        else if (hit == m_goNoButton)
            Select(12);
        else
            return false;

        return true;
    }

    /// <summary>
    /// S takes the selected button; with Yes/No the arrows move between the two.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goNoticePanel.activeInHierarchy)
            return;

        if (keys.CompareTo("S") == 0)
        {
            if (m_nButtonType == 0)
                Select(10);
            else
                Select(m_nSelect == 0 ? 11 : 12);
        }
        else if (m_nButtonType == 1 && (keys.CompareTo("L") == 0 || keys.CompareTo("R") == 0 || keys.CompareTo("U") == 0 || keys.CompareTo("D") == 0))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            SelectButton(1 - m_nSelect);
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goNoticePanel.SetActive(false);

        // Start closes every page at boot, before any notice was shown.
        if (!m_bIsShow)
            return;
        m_bIsShow = false;

        LauncherMainScript.eGAME_STATE = m_eLastState;

        // Callers hide these pages before showing a notice.
        if (m_eLastState == GAME_STATE.COMMANDPOST)
        {
            Singleton<LauncherUICommandPost>.Instance.SetActive(true);
        }
        else if (m_eLastState == GAME_STATE.SETTING)
        {
            Singleton<LauncherUISettingPage>.Instance.SetActive(true);
            Singleton<GameSettingPage>.Instance.SetActive();
        }
    }

    private void Select(int nRet)
    {
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

        m_nRet = nRet;
        OnCallbackRet callback = m_callbackRetEnded;
        m_callbackRetEnded = null;

        Close();

        if (callback != null)
            callback(nRet);

        if (nRet == 11 && m_bIsUpdate)
            Singleton<PackageManager>.Instance.UpdateStart();
    }

    private void SelectButton(int nSelect)
    {
        m_nSelect = nSelect;
        m_goYesButton.transform.Find("Select Image").gameObject.SetActive(m_nButtonType == 1 && nSelect == 0);
        m_goNoButton.transform.Find("Select Image").gameObject.SetActive(m_nButtonType == 1 && nSelect == 1);
    }
}
