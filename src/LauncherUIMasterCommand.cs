using UnityEngine;

public class LauncherUIMasterCommand : Singleton<LauncherUIMasterCommand>
{
    public void StartA() { }
    public void SetImages(string key) { }
    public void StartShow() { }
    public bool UIOnClick(float x, float y) { return false; }
    public void OnKeypadBegan(string keys) { }
    public int Proc() { return 0; }
    public void Close() { }
}
