/*
 * Runs the boot panel. StartA finds the panel, the version text and the images, and picks the
 * title sprite from Config "type". StartShow then fills a progress line over a five-second
 * coroutine, after which Proc returns 1 so that CoProc moves on. The class also runs a one-off
 * HTTP reachability check that sets bIsInternet, sends a sensor query over serial or the native
 * UARTs, and accepts serial JSON: when the first entry is named "KEY", its value goes to
 * Warning.CheckSensorData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class LauncherUIBootPage : Singleton<LauncherUIBootPage>{    
    GameObject m_goBootPanel;
    private Text verText;    
    Transform m_transQuadrangle;

    private Image imageTitle, imageLine;
    Sprite[] sprites;

    int m_nRet;
    public bool bIsInternet = false;

    // Start is called before the first frame update
    public void StartA()
    {
        
        m_goBootPanel = GameObject.Find("BootPanel");

        m_goBootPanel.transform.localPosition = Vector3.zero;

        verText = GameObject.Find("Ver Text").GetComponent<Text>();        

        m_transQuadrangle = m_goBootPanel.transform.Find("Quadrangle Image").transform;

        imageTitle = m_goBootPanel.transform.Find("Inch Image").GetComponent<Image>();
        imageLine = m_goBootPanel.transform.Find("Line Image").GetComponent<Image>();

        // The array index must match Config "type", so type has to be 0 to 3; any other value
        // throws IndexOutOfRangeException on the sprite lookup below.
        sprites = new Sprite[4];
        sprites[0] = Resources.Load<Sprite>("Image/Opening/Opening_Title_32");
        sprites[1] = Resources.Load<Sprite>("Image/Opening/Opening_Title_50");
        sprites[2] = Resources.Load<Sprite>("Image/Opening/Opening_Title_20");
        sprites[3] = Resources.Load<Sprite>("Image/Opening/Opening_Title_24");

        int nType = SingletonA<Config>.Instance.GetValueInt("type");        

        imageTitle.sprite = sprites[nType];

        imageLine.fillAmount = 0;
        
    }        
    public void SetVerText()
    {
        verText.text = string.Format("VER : {0}", Application.version);
    }

    public void StartShow()
    {
        // Resetting the result makes Proc report 0 again until this showing's timer ends, for
        // example when PRODUCT returns to BOOT.
        m_nRet = 0;

        SetActive(true);

        verText.text = string.Format("VER : {0}", Application.version);

        StartCoroutine(LoopTransformImage());
    }
    public void SetActive(bool bIsActive)
    {
        m_goBootPanel.SetActive(bIsActive);
    }
    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();

        SetActive(false);
        // Clears the serial JSON callback, so SetCallbackJsonData has to be called again before
        // JSON is delivered here.
        Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(null);
    }    

    // 5초 후 부팅
    IEnumerator LoopTransformImage()
    {
        // The line fills at 0.5 per second, so it is full after about two seconds. It then waits
        // until the five seconds are up, is set to exactly 1, and the result flips to 1.
        float fRemainTime = 5.0f;
        while (fRemainTime > 0)
        {
            fRemainTime -= Time.deltaTime;
            if (imageLine.fillAmount < 1)
            {
                imageLine.fillAmount += Time.deltaTime * 0.5f;
            }
           yield return null;
        }
        imageLine.fillAmount = 1;
        m_nRet = 1;
        yield break;
    }
    public bool UIOnClick(float x, float y)
    {
        GameObject goSelect = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        // A hidden panel ignores taps. A visible one only shows the tap position, and the method
        // returns false either way.
        if (!m_goBootPanel.activeInHierarchy)
            return false;

        SingletonA<InputDisplay>.Instance.Display(x, y);

        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goBootPanel.activeInHierarchy)
            return;        
    }

    public int Proc()
    {        
        return m_nRet;
    }

    IEnumerator BootNetworkCheck()
    {
        Debug.LogError("Internet check....");
        string strURL = "http://netcheck.example:38172/bbs/SMT.Netcheck.php";
        using (UnityWebRequest uwr = UnityWebRequest.Get(strURL))
        {
            // The request times out after ten seconds. A network or HTTP error sets bIsInternet to
            // false, and any other result sets it to true.
            uwr.timeout = 10;
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Internet error");
                bIsInternet = false;
                uwr.Dispose();
            }
            else
            {
                Debug.Log("Internet ok");
                bIsInternet = true;
                uwr.Dispose();
            }
        }
        Debug.LogError("Internet check ok");
    }

    internal IEnumerator CoNetCheck()
    {
        yield return StartCoroutine(BootNetworkCheck());
    }

    public void SetCallbackJsonData()
    {
        Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(SetJsonData);
    }
    void SetJsonData(System.Net.Json.JsonObject jsonObject)
    {
        System.Net.Json.JsonObjectCollection jsonObjectCollection = jsonObject as System.Net.Json.JsonObjectCollection;

        // Only the first entry of the received object is checked, and its value is passed on as a
        // string.
        if (jsonObjectCollection[0].Name.Equals("KEY"))
        {
            string strValue = jsonObjectCollection[0].GetValue().ToString();
                              
            SingletonA<Warning>.Instance.CheckSensorData(strValue);
        }
    }

    public void CheckSensorType()
    {
        // On platforms other than Android, "S\n" is sent on serial channel 0x01. On Android, the
        // same string goes to both native UARTs.
        if(Application.platform != RuntimePlatform.Android) // Spetpattern : 길이 패턴
        {
            Singleton<MHSerialInterface>.Instance.SendData(0x01,"S\n");
        }
        else                                                 // Native 플러그인 sensor String
        {
            Singleton<Nativeuart>.Instance.SendData("S\n");

            Singleton<NativeInternaluart>.Instance.SendData("S\n");
        }       
    }
}
