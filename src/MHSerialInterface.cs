using System.Net.Json;
using UniRx;
using UnityEngine;

/// <summary>
/// The shot sensor and the arcade keypad: on Windows a ComPort for each (type 0 sensor, type 2
/// keypad), on Android the native UARTs. Frames come through SensorData and SwitchData and go on to
/// the callbacks the pages register.
/// </summary>
public class MHSerialInterface : Singleton<MHSerialInterface>
{
    /// <summary>
    /// Port ids for SendData; they choose a ComPort only off Android.
    /// </summary>
    public const int PORT_SENSOR = 0x01;
    public const int PORT_KEYPAD = 0x02;

    public delegate void OnCallbackTouch(float x, float y);
    public delegate void OnCallbackKeypad(string keys);
    public delegate void OnCallbackJsonData(JsonObject jsonObject);
    public delegate void OnCallbackErrorCode(int ec);

    private OnCallbackTouch m_callbackTouchEnded;
    private OnCallbackKeypad m_callbackKeypadBegan;
    private OnCallbackJsonData m_callbackJsonData;
    private OnCallbackErrorCode m_callbackErrorCode;

    private ComPort m_comPortSensor;
    private ComPort m_comPortKeypad;

    public bool bIsConnectSensor { get; private set; }
    public bool bIsConnectKeypad { get; private set; }

    public void StartA()
    {
        Singleton<NewMath>.Instance.StartA();
        Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);

        Singleton<SensorData>.Instance.StartA();
        Singleton<SwitchData>.Instance.StartA();
        // The handlers are in place before any port is opened below.
        Singleton<SensorData>.Instance.OnCallbackTouchEnded(OnTouchEnded);
        Singleton<SensorData>.Instance.OnCallbackErrChecked(OnErrChecked);
        Singleton<SwitchData>.Instance.OnCallbackKeyEnded(OnKeyEnded);

        // Every frame a device sends shows it is there; sensor frames also go to the JSON callback.
        Singleton<SensorData>.Instance.OnComPortData.ObserveOnMainThread().Subscribe(OnSensorFrame);
        // Frames are handled on the main thread through ObserveOnMainThread. Keypad frames are not
        // parsed; they only mark the keypad as connected.
        Singleton<SwitchData>.Instance.OnComPortData.ObserveOnMainThread().Subscribe(delegate (string a)
        {
            bIsConnectKeypad = true;
        });

        // On Android the native classes set up their own ports; elsewhere two ComPort components
        // are added and opened through SetActive.
        if (Application.platform == RuntimePlatform.Android)
        {
            Singleton<Nativeuart>.Instance.StartA();
            Singleton<NativeInternaluart>.Instance.StartA();
        }
        else
        {
            m_comPortSensor = gameObject.AddComponent<ComPort>();
            m_comPortSensor.type = 0;
            m_comPortKeypad = gameObject.AddComponent<ComPort>();
            m_comPortKeypad.type = 2;
            SetActive(true);
        }
    }

    /// <summary>
    /// false frees the ports (while a package runs), true opens them again.
    /// </summary>
    public void SetActive(bool bIsActive)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (bIsActive)
            {
                Singleton<Nativeuart>.Instance.Connect();
                Singleton<NativeInternaluart>.Instance.Connect();
            }
            else
            {
                Singleton<Nativeuart>.Instance.Disconnect();
                Singleton<NativeInternaluart>.Instance.Disconnect();
            }
            return;
        }

        // Before StartA has added the ports, nothing happens.
        if (m_comPortSensor == null)
            return;

        if (bIsActive)
        {
            m_comPortSensor.FindComPort();
            m_comPortKeypad.FindComPort();
        }
        else
        {
            // Closing goes through Release, so the connected flags are cleared too.
            Release();
        }
    }

    public void Release()
    {
        // The flags drop at once and come back only when a new frame arrives.
        bIsConnectSensor = false;
        bIsConnectKeypad = false;

        if (Application.platform == RuntimePlatform.Android)
        {
            Singleton<Nativeuart>.Instance.AppQuit();
            Singleton<NativeInternaluart>.Instance.Disconnect();
        }
        else if (m_comPortSensor != null)
        {
            m_comPortSensor.AppQuit();
            m_comPortKeypad.AppQuit();
        }
    }

    public void SendData(int nPort, string sData)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android nPort is ignored and all data goes to Nativeuart.
            Singleton<Nativeuart>.Instance.SendData(sData);
        }
        else if (m_comPortSensor != null)
        {
            if (nPort == PORT_SENSOR)
                m_comPortSensor.WriteCom(sData);
            else if (nPort == PORT_KEYPAD)
                m_comPortKeypad.WriteCom(sData);
        }
    }

    /// <summary>
    /// Each setter replaces the previous callback: one listener per event, and null turns it off.
    /// </summary>
    public void SetCallbackTouchEnded(OnCallbackTouch callback)
    {
        m_callbackTouchEnded = callback;
    }

    public void SetCallbackKeypadBegan(OnCallbackKeypad callback)
    {
        m_callbackKeypadBegan = callback;
    }

    public void SetCallbackJsonData(OnCallbackJsonData callback)
    {
        m_callbackJsonData = callback;
    }

    public void SetCallbackErrorCode(OnCallbackErrorCode callback)
    {
        m_callbackErrorCode = callback;
    }

    /// <summary>
    /// SensorData gives y from the top of a 1920 screen; the pages add Screen.height to what they get.
    /// </summary>
    private void OnTouchEnded(float x, float y, bool show)
    {
        // On a 1920-high screen a sensor y of 500 goes out as -1420; a page adding Screen.height
        // gets 500 back.
        m_callbackTouchEnded?.Invoke(x, y - Screen.height);
    }

    private void OnErrChecked(int ec)
    {
        m_callbackErrorCode?.Invoke(ec);
    }

    private void OnKeyEnded(string keys)
    {
        m_callbackKeypadBegan?.Invoke(keys);
    }

    private void OnSensorFrame(string sFrame)
    {
        bIsConnectSensor = true;

        if (m_callbackJsonData == null)
            return;

        try
        {
            // A frame that is not valid JSON is logged and dropped, as is any exception the
            // callback throws; the sensor still counts as connected.
            m_callbackJsonData(new JsonTextParser().Parse(sFrame));
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }
}
