using UnityEngine;

#if UNITY_ANDROID && !UNITY_EDITOR
public class AndroidScreenManager : Singleton<AndroidScreenManager>
{
    AndroidJavaClass cImmersiveMode_View;
    AndroidJavaObject cImmersiveMode_Act;

    public void ImmersiveMode()
    {
    }
}
#endif
