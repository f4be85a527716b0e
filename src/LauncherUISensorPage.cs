/*
 * Runs the sensor and arcade-button test panel. StartA caches the panel's four sensor images, six
 * button images and text labels, and must run before any other method. StartShow registers
 * SetSensorChecker as the serial error-code callback, loads the type and SB settings, turns every
 * image white and starts a per-frame coroutine that copies the sensor and keypad connection flags
 * into two labels. Sensor codes and keypad keys both rebuild the shared stringBuilder and write it
 * to resultText. Close clears the callback and stops the coroutine, and a Back click or the "SM"
 * key sets the value Proc returns to 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUISensorPage : Singleton<LauncherUISensorPage>
{
    // Panel
    private GameObject m_goSensorPanel;

    // Value
    private int m_nRet;

    private Image[] images;
    private Image[] acimages;

    /// <summary>
    /// RGBA hex strings passed to HexToColor for failed and passing parts.
    /// </summary>
    public string strRed = "FF001FFF";
    public string strGreen = "79C12FFF";

    /// <summary>
    /// Shared by SetSensorChecker, ColorChange, AcColorChange and OnKeypadBegan. Each result first
    /// clears it and then appends line by line, so the helpers only add to text the caller has
    /// started.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder();

    /// <summary>
    /// Prompt placed in resultText by StartShow before any result arrives.
    /// </summary>
    private string strDef = "SHOOT TOWARDS\nTHE SCREEN\n\nOR\n\nPRESS THE\nARCADE BUTTON.";

    Text sensorText;
    /// <summary>
    /// Read in pairs by CoConnectCheck: entries 0 and 1 for the sensor link, entries 2 and 3 for
    /// the keypad link.
    /// </summary>
    public string[] strConnectMessages = { "Sensor : Connect", "Sensor : Disconnect", "Arcade : Connect", "Arcade : Disconnect" };

    Text arcadeText;

    public int _type;

    /// <summary>
    /// Loaded from the "SB" setting in StartShow. When true, SetSensorChecker swaps the two halves
    /// of the four result digits.
    /// </summary>
    public bool _back;

    private Coroutine coConnectCheck;

    Text resultText;

    GameObject overlayImage;

    /// <summary>
    /// Converts errorCode to a binary digit string and lights one sensor per digit: '1' is
    /// OK (green), '0' is ERROR (red). For example, errorCode = 13 gives "1101", shown as sensors 4,3,1 OK
    /// and sensor 2 ERROR.
    /// </summary>
    public void SetSensorChecker(int errorCode)
    {
        // 'r' matches no case in AcColorChange, so this call only turns all six button images
        // white.
        AcColorChange('r');

        stringBuilder.Clear();

        // Turns the four sensor images white without adding text, so each sensor is recolored from
        // a fresh base.
        for (int i = 0; i < 4; i++)
            ColorChange(i, 2);

        int cnt = 0;
        string bin = "";

        // cnt is never changed, so only the errorCode <= 0 break ends this loop. Every value, including a
        // negative one, still terminates.
        while (cnt < 1)
        {
            if (errorCode <= 0)
                break;

            // Prepends each remainder, so bin holds the most significant bit first. For errorCode = 5 this
            // builds "101".
            bin = errorCode % 2 + bin;
            errorCode /= 2;
        }

        // Reads the binary digits as a decimal number so that D4 pads them to four digits. "101"
        // becomes 101, then "0101". Any errorCode above 15 gives more than four digits, which overruns the
        // four-entry images array in ColorChange.
        int binAsDecimal = bin.Length > 0 ? int.Parse(bin) : 0;

        string bits = string.Format("{0:D4}", binAsDecimal);

        if (_back)
            bits = string.Format("{0}{1}{2}{3}", bits[2], bits[3], bits[0], bits[1]);

        stringBuilder.AppendLine("SENSOR CHECK RESULT\n");

        for (int j = 0; j < bits.Length; j++)
        {
            // Each digit character parses to 0 or 1. That picks red or green in ColorChange and
            // appends the sensor's line after the header.
            ColorChange(j, int.Parse(bits[j].ToString()));
        }

        resultText.text = stringBuilder.ToString();

        InputDisplay.Instance.Clear();
    }

    /// <summary>
    /// index is shown as SENSOR 4-index, so images[0] is labelled SENSOR 4 and images[3] is SENSOR 1.
    /// state = 2 only resets the image to white and adds no text.
    /// </summary>
    private void ColorChange(int index, int state)
    {
        switch (state)
        {
            case 0:
                images[index].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strRed);
                stringBuilder.AppendLine(string.Format("<color=red>SENSOR {0} ERROR</color>", Mathf.Abs(index - 4)));
                break;

            case 1:
                images[index].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                stringBuilder.AppendLine(string.Format("<color=green>SENSOR {0} OK</color>", Mathf.Abs(index - 4)));
                break;

            case 2:
                images[index].color = Color.white;
                break;
        }
    }

    /// <summary>
    /// Turns all six button images white, then colors the one matching c green and appends its
    /// line. Any other character, such as 'r', leaves all six white and adds nothing. The mapping
    /// is U→0, D→1, L→2, R→3, M→4 and S→5.
    /// </summary>
    private void AcColorChange(char c)
    {
        for (int i = 0; i < 6; i++)
            acimages[i].color = Color.white;

        string s = "";

        switch (c)
        {
            case 'D':
                acimages[1].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                s = string.Format("<color=green>{0}</color>", "TRIANGLE DOWN\nBUTTON OK");
                stringBuilder.AppendLine(s);
                break;

            case 'L':
                acimages[2].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                s = string.Format("<color=green>{0}</color>", "TRIANGLE LEFT\nBUTTON OK");
                stringBuilder.AppendLine(s);
                break;

            case 'M':
                acimages[4].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                s = string.Format("<color=green>{0}</color>", "QUADRANGLE\nBUTTON OK");
                stringBuilder.AppendLine(s);
                break;

            case 'R':
                acimages[3].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                s = string.Format("<color=green>{0}</color>", "TRIANGLE RIGHT\nBUTTON OK");
                stringBuilder.AppendLine(s);
                break;

            case 'S':
                acimages[5].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                s = string.Format("<color=green>{0}</color>", "CIRCLE\nBUTTON OK");
                stringBuilder.AppendLine(s);
                break;

            case 'U':
                acimages[0].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);
                s = string.Format("<color=green>{0}</color>", "TRIANGLE UP\nBUTTON OK");
                stringBuilder.AppendLine(s);
                break;
        }
    }

    /// <summary>
    /// Finds the panel and its children by hierarchy path. Each Find result is used at once, so a
    /// missing or renamed object throws here. Sensor images come from "sensor 1" to "sensor 4", and
    /// button images from "arcade 1" to "arcade 6".
    /// </summary>
    public void StartA()
    {
        m_goSensorPanel = GameObject.Find("SensorCheck Panel");
        m_goSensorPanel.transform.localPosition = Vector3.zero;

        images = new Image[4];
        acimages = new Image[6];

        for (int i = 0; i < 4; i++)
        {
            images[i] = m_goSensorPanel.transform.Find(string.Format("Sensor/sensor {0}",i+1)).GetComponent<Image>();
        }

        for (int i = 0;i < 6;i++)
        {
            acimages[i] = m_goSensorPanel.transform.Find(string.Format("Arcade/arcade {0}",i+1)).GetComponent<Image>();
        }

        sensorText = m_goSensorPanel.transform.Find("Sensor/Disconnect Text").GetComponent<Text>();
        arcadeText = m_goSensorPanel.transform.Find("Arcade/Disconnect Text").GetComponent<Text>();

        overlayImage = m_goSensorPanel.transform.Find("Sensor Overlay Image").gameObject;
        resultText = overlayImage.transform.Find("Sensor Result Text").GetComponent<Text>();
    }

    public void StartShow()
    {
        m_nRet = 0;

        // From here on, every error code the serial interface reports goes to SetSensorChecker.
        // Close sets the callback back to null.
        MHSerialInterface.Instance.SetCallbackErrorCode(SetSensorChecker);
        m_goSensorPanel.SetActive(true);

        // Each StartShow starts its own loop. Close stops the one held in coConnectCheck.
        coConnectCheck = StartCoroutine(CoConnectCheck());
        _type = Config.Instance.GetValueInt("type");
        _back = Config.Instance.GetValueBool("SB");

        resultText.text = strDef;

        stringBuilder.Clear();

        for (int i = 0; i < 4; i++)
            ColorChange(i, 2);

        AcColorChange('r');
    }

    public void Close()
    {
        InputDisplay.Instance.Clear();
        m_goSensorPanel.SetActive(false);

        if (coConnectCheck != null)
            StopCoroutine(coConnectCheck);

        coConnectCheck = null;

        // Unregisters SetSensorChecker, so codes that arrive after closing no longer update the
        // hidden panel.
        MHSerialInterface.Instance.SetCallbackErrorCode(null);
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goSensorPanel.activeInHierarchy)
            return false;

        var hit = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        InputDisplay.Instance.Display(x, y);

        // Every click on the open panel, hit or not, shows the result for code 15 (binary "1111"),
        // which marks all four sensors OK.
        SetSensorChecker(15);

        if (hit == null)
        {
            AudioPlayer.Instance.Play("Etc", "Button");
            return true;
        }

        if (hit.name.Contains("Back"))
        {
            // Besides setting the local result, this tells the setting page to report 0 from its
            // Proc.
            m_nRet = 1;

            Singleton<LauncherUISettingPage>.Instance.SetProc(0);

            AudioPlayer.Instance.Play("Etc", "Button");
            return true;
        }

        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goSensorPanel.activeInHierarchy)
            return;

        // Only the exact string "SM" sets the result. Strings such as "S" or "MS" fall through to
        // the button check below.
        if (keys.CompareTo("SM") == 0)
        {
            m_nRet = 1;
            AudioPlayer.Instance.Play("Etc", "Button");
            return;
        }

        // The header and sensor reset happen once, before the first key. Each AcColorChange call
        // turns the buttons white again, so after "UD" only the DOWN image stays green while the
        // text lists both UP and DOWN. An empty string changes nothing.
        for (int i = 0; i < keys.Length; i++)
        {
            if (i == 0)
            {
                AudioPlayer.Instance.Play("Etc", "Button");

                stringBuilder.Clear();

                stringBuilder.AppendLine("ARCADE BUTTON CHECK RESULT\n");

                for (int j = 0; j < 4; j++)
                {
                    ColorChange(j, 2);
                }
            }

            AcColorChange(keys[i]);

            resultText.text = stringBuilder.ToString();
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Reads the serial interface flags once per frame, starting after the first yield, and ends
    /// only when stopped.
    /// </summary>
    IEnumerator CoConnectCheck()
    {
        while (true)
        {
            yield return null;

            if (MHSerialInterface.Instance.bIsConnectSensor)
                sensorText.text = strConnectMessages[0];
            else
                sensorText.text = strConnectMessages[1];

            if (MHSerialInterface.Instance.bIsConnectKeypad)
                arcadeText.text = strConnectMessages[2];
            else
                arcadeText.text = strConnectMessages[3];
        }
    }
}
