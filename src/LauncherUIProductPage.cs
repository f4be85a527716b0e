using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Product registration: shows the machine's PCB serial and asks the licence server about it. Proc
/// codes: 1 boot (only when the server accepts), 2 quit, 3 settings. While the launcher runs
/// LoopLoginCheck asks the server again and again; a refusal clears "checkPass", so only the base
/// packages may run from then on.
/// </summary>
public class LauncherUIProductPage : LauncherUIButtonPage<LauncherUIProductPage>
{
    // Panel
    private GameObject m_goProductPanel;

    private Text m_txtSerial;
    private Text m_txtMessage;

    // Value
    private int m_nRet;
    private bool m_bIsRequest;

    private Coroutine coLoginCheck;

    // Seconds between two login checks.
    public float fLoginCheckTime = 60f;

    private string strRegisterURL = "http://launcher-server.example:38172/bbs/SMT.ProductRegister.php";
    private string strLoginCheckURL = "http://launcher-server.example:38172/bbs/SMT.LoginCheck.php";

    private string strChecking = "CHECKING THE REGISTRATION...";
    private string strNetworkError = "NETWORK ERROR.\nPLEASE CHECK THE NETWORK CONNECTION.";

    public void StartA()
    {
        m_goProductPanel = GameObject.Find("ProductPanel");
        m_goProductPanel.transform.localPosition = Vector3.zero;

        m_txtSerial = m_goProductPanel.transform.Find("Serial Text").GetComponent<Text>();
        m_txtMessage = m_goProductPanel.transform.Find("Message Text").GetComponent<Text>();

        m_goButtons = new GameObject[3]; // 0 = Register, 1 = Setting, 2 = Quit
        m_goButtons[0] = m_goProductPanel.transform.Find("Register Button").gameObject;
        m_goButtons[1] = m_goProductPanel.transform.Find("Setting Button").gameObject;
        m_goButtons[2] = m_goProductPanel.transform.Find("Quit Button").gameObject;
    }

    /// <summary>
    /// bIsSetting: opened from the settings; the page is the same, its Setting button leads there.
    /// </summary>
    public void StartShow(bool bIsShow, bool bIsSetting)
    {
        m_nRet = 0;

        m_txtSerial.text = string.Format("PCB SERIAL : {0}", GetPcbSerial());
        m_txtMessage.text = "";

        SelectButton(0);
        m_goProductPanel.SetActive(bIsShow);
    }

    /// <summary>
    /// true asks the server to register the serial, false asks for a login check of it; the answer
    /// is shown on the page.
    /// </summary>
    public void ProductRegister(bool bIsRegister)
    {
        if (m_bIsRequest)
            return;

        StartCoroutine(CoProductRegister(bIsRegister ? strRegisterURL : strLoginCheckURL));
    }

    public void LoopLoginCheck()
    {
        if (coLoginCheck != null)
            StopCoroutine(coLoginCheck);

        coLoginCheck = StartCoroutine(CoLoopLoginCheck());
    }

    public int Proc()
    {
        return m_nRet;
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goProductPanel.SetActive(false);
    }

    protected override GameObject Panel => m_goProductPanel;

    protected override void ButtonAction(int nIndex)
    {
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

        if (nIndex == 0)
            ProductRegister(true);
        else if (nIndex == 1)
            m_nRet = 3;
        else if (nIndex == 2)
            m_nRet = 2;
    }

    /// <summary>
    /// The serial saved in "checkPcbSerial"; a machine without one gets a stable one made from its
    /// name, saved for the next starts.
    /// </summary>
    private string GetPcbSerial()
    {
        string strSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");
        if (!string.IsNullOrEmpty(strSerial))
            return strSerial;

        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
            strSerial = BitConverter.ToString(hash, 0, 8).Replace("-", "");
        }

        SingletonA<ATSConfig>.Instance.m_json["checkPcbSerial"] = strSerial;
        SingletonA<ATSConfig>.Instance.Save();

        return strSerial;
    }

    /// <summary>
    /// Posts the serial and the OS to the licence server; hands on its answer, or null when the
    /// server cannot be reached or answers nothing readable.
    /// </summary>
    private IEnumerator CoRequest(string strURL, Action<JObject> callback)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_pcbserial", GetPcbSerial()));
        formData.Add(new MultipartFormDataSection("mb_os", LauncherMainScript.strOS));

        JObject answer = null;
        using (UnityWebRequest uwr = UnityWebRequest.Post(strURL, formData))
        {
            uwr.timeout = 10;
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                try
                {
                    answer = JObject.Parse(uwr.downloadHandler.text);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        }

        callback(answer);
    }

    private IEnumerator CoProductRegister(string strURL)
    {
        m_bIsRequest = true;
        m_txtMessage.text = strChecking;

        JObject answer = null;
        yield return StartCoroutine(CoRequest(strURL, a => answer = a));

        m_bIsRequest = false;

        if (answer == null)
        {
            m_txtMessage.text = strNetworkError;
        }
        else if ((string)answer["result"] == "success")
        {
            // Only the licence server's acceptance boots on; this page writes no registration flag.
            m_nRet = 1;
        }
        else
        {
            m_txtMessage.text = (string)answer["message"];
        }
    }

    /// <summary>
    /// Runs while the launcher runs. A refusal clears "checkPass" and saves it; an unreachable
    /// server changes nothing.
    /// </summary>
    private IEnumerator CoLoopLoginCheck()
    {
        while (true)
        {
            JObject answer = null;
            yield return StartCoroutine(CoRequest(strLoginCheckURL, a => answer = a));

            if (answer != null && (string)answer["result"] != "success")
            {
                Debug.Log((string)answer["message"]);
                SingletonA<ATSConfig>.Instance.m_json["checkPass"] = false;
                SingletonA<ATSConfig>.Instance.Save();
            }

            yield return new WaitForSeconds(fLoginCheckTime);
        }
    }
}
