using UnityEngine;

public class GameSettingPage : Singleton<GameSettingPage>
{
    public void StartA() { }
    public void StartShow() { }
    public void SetActive() { }
    public void Close() { }
    public bool UIOnClick(float x, float y) { return false; }
    public void OnKeypadBegan(string keys) { }
    public void CheckRegistration() { }
    public void SaveGameConfig() { }
}
