using UnityEngine;

/// <summary>
/// The board's built-in UART beside the USB one (Nativeuart); Android only.
/// </summary>
public class NativeInternaluart : Singleton<NativeInternaluart>
{
    private AndroidJavaClass nu;

    public void StartA()
    {
        // Off Android nu stays null, and every call below does nothing; on Android they do nothing
        // until StartA has run.
        if (Application.platform == RuntimePlatform.Android)
        {
            nu = new AndroidJavaClass("com.fentador.nativeuart.NativeInternaluart");
            nu.CallStatic("initialize", "/dev/ttyS1");
        }
    }

    public void SendData(string _sData)
    {
        if (nu != null)
        {
            nu.CallStatic("NativeuartInternalSend", _sData);
        }
    }

    public void Connect()
    {
        if (nu != null)
        {
            nu.CallStatic("NativeuartInternalConnect");
        }
    }

    public void Disconnect()
    {
        if (nu != null)
        {
            nu.CallStatic("NativeuartInternalDisconnect");
        }
    }

    public void FullScreenCheck()
    {
        if (nu != null)
        {
            nu.CallStatic("FullScreenCheck");
        }
    }
}
