using UnityEngine;

public class LauncherUIProductPage : Singleton<LauncherUIProductPage>
{
    public void StartA() { }
    public void StartShow(bool bIsShow, bool bIsSetting) { }
    public void ProductRegister(bool bIsRegister) { }
    public void LoopLoginCheck() { }
    public bool UIOnClick(float x, float y) { return false; }
    public void OnKeypadBegan(string keys) { }
    public int Proc() { return 0; }
    public void Close() { }
}
