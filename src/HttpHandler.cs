using UnityEngine;

public class HttpHandler : Singleton<HttpHandler>
{
    public int playCount;

    public void ReadCount() { }
    public void ReadLocalData(string key) { }
    public void WriteCount(int n) { }
    public void SendDataServer(string game, int type, int value, int count, BetterList<float[]> data) { }
}
