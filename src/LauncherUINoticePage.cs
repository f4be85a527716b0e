using UnityEngine;
using static LauncherMainScript;

public class LauncherUINoticePage : Singleton<LauncherUINoticePage>
{
    public delegate void OnCallbackRet(int nRet);

    public void StartA() { }
    public void StartShow(bool bIsUpdate) { }
    public void SetNoticeText(string sText) { }
    public void SetNoticeButton(int nType) { }
    public void SetLastState(GAME_STATE eState) { }
    public void SetCallbackRetEnded(OnCallbackRet callback) { }
    public void NetworkError() { }
    public bool UIOnClick(float x, float y) { return false; }
    public void OnKeypadBegan(string keys) { }
    public int Proc() { return 0; }
    public void Close() { }
}
