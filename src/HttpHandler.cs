using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Play metering through the GPCalculate program, used only while it runs. Its address comes from the
/// GPCALCULATE_URL setting. playCount is the number of plays recorded for this game, negative when a
/// play is refused; a failed call counts as refused.
/// </summary>
public class HttpHandler : Singleton<HttpHandler>
{
    public int playCount;
    public int creditCount;

    private string m_sKey = "";
    private readonly HttpClient m_httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    public void ReadCount()
    {
        creditCount = Request(HttpMethod.Get, "count", null);
    }

    public void ReadLocalData(string key)
    {
        m_sKey = key;
        playCount = Request(HttpMethod.Get, "local?key=" + Uri.EscapeDataString(key), null);
    }

    public void WriteCount(int n)
    {
        playCount = Request(HttpMethod.Post, string.Format("play?key={0}&n={1}", Uri.EscapeDataString(m_sKey), n), null);
    }

    /// <summary>
    /// Sends the round's result: the game, its type, the value recorded (the play time) and all result
    /// rows.
    /// </summary>
    public void SendDataServer(string game, int type, int value, int count, BetterList<float[]> data)
    {
        JArray rows = new JArray();
        for (int i = 0; i < count; i++)
            rows.Add(JArray.FromObject(data[i]));

        JObject result = new JObject { { "game", game }, { "type", type }, { "value", value }, { "rows", rows } };
        Request(HttpMethod.Post, "result?key=" + Uri.EscapeDataString(m_sKey), result.ToString(Formatting.None));
    }

    private int Request(HttpMethod method, string path, string body)
    {
        try
        {
            string url = Environment.GetEnvironmentVariable("GPCALCULATE_URL");
            HttpRequestMessage request = new HttpRequestMessage(method, new Uri(new Uri(url), path));
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = m_httpClient.Send(request))
            {
                string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return (int)JObject.Parse(text)["count"];
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return -1;
        }
    }
}
