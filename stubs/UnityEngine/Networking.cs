// Stand-in for the Unity engine's web requests (UnityEngine.Networking) on a real HttpClient.
// Host names are mapped by UNITY_HOSTS ("name=127.0.0.1,name2=127.0.0.1"); an unmapped host fails
// as an offline network does, so nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = System.Text.Encoding.UTF8.GetBytes(data ?? "");
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var tex = new Texture2D(2, 2);
            tex.LoadImage(www.downloadHandler.data);
            return tex;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;

        public override bool isDone => request.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly List<Task> pending = new List<Task>();
        private readonly string url;
        private readonly HttpMethod method;
        private HttpContent content;
        private Task task;

        private UnityWebRequest(string url, HttpMethod method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; private set; }
        public bool disposeCertificateHandlerOnDispose { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; }
        public bool disposeUploadHandlerOnDispose { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => task != null && task.IsCompleted;
        public float downloadProgress => isDone ? 1f : 0f;

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, HttpMethod.Get);

        public static UnityWebRequest Post(string url, List<IMultipartFormSection> formData)
        {
            var form = new MultipartFormDataContent();
            foreach (IMultipartFormSection s in formData) form.Add(new ByteArrayContent(s.sectionData), s.sectionName);
            return new UnityWebRequest(url, HttpMethod.Post) { content = form };
        }

        internal static UnityWebRequest GetTexture(string url) =>
            new UnityWebRequest(url, HttpMethod.Get) { downloadHandler = new DownloadHandlerTexture() };

        /// <summary>
        /// Does nothing here. Unity's ClearCookieCache removes the cookies stored from earlier
        /// requests.
        /// </summary>
        public static void ClearCookieCache()
        {
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Send();
            lock (pending) pending.Add(task);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        private async Task Send()
        {
            var uri = new UriBuilder(url);
            string map = Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "";
            string ip = map.Split(',').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0].Trim() == uri.Host).Select(p => p[1].Trim()).FirstOrDefault();
            if (ip == null)
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
                return;
            }
            uri.Host = ip;
            try
            {
                // A timeout of 0 gives 30 seconds here. Unity treats 0 as no timeout at all, so a
                // script that leaves timeout unset can fail here where Unity would keep waiting.
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : 30) };
                using HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(method, uri.Uri) { Content = content });
                responseCode = (long)response.StatusCode;
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                isHttpError = responseCode >= 400;
                if (isHttpError) error = "HTTP/1.1 " + responseCode;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>Engine: a frame starts once the requests in flight are answered, so they take no simulated time.</summary>
        internal static void WaitPending()
        {
            Task[] tasks;
            lock (pending)
            {
                tasks = pending.ToArray();
                pending.Clear();
            }
            try
            {
                Task.WaitAll(tasks);
            }
            catch (AggregateException)
            {
            }
        }

        /// <summary>
        /// Releases nothing and ignores the three dispose flags above. Unity's Dispose aborts the
        /// request, frees it, and disposes its handlers according to those flags.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string url) => UnityWebRequest.GetTexture(url);
    }
}
