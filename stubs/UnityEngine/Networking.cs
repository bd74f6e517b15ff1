// Stand-in for Unity's web requests (UnityEngine.WWWForm, UnityEngine.Networking): form POSTs sent with HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        volatile string m_text;
        public string text { get => m_text; internal set => m_text = value; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_client = new HttpClient();
        readonly object m_lock = new object();
        readonly List<KeyValuePair<string, string>> m_fields;
        Result m_result = Result.InProgress;
        string m_error;

        UnityWebRequest(string url, List<KeyValuePair<string, string>> fields)
        {
            this.url = url;
            m_fields = fields;
        }

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get { lock (m_lock) return m_result; } }
        public string error { get { lock (m_lock) return m_error; } }

        public static UnityWebRequest Post(string url, WWWForm form) =>
            new UnityWebRequest(url, new List<KeyValuePair<string, string>>(form.fields));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                Result r; string err = null, body = "";
                try
                {
                    using HttpResponseMessage resp = await s_client.PostAsync(url, new FormUrlEncodedContent(m_fields));
                    body = await resp.Content.ReadAsStringAsync();
                    r = resp.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    if (r != Result.Success) err = $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}";
                }
                catch (Exception e)
                {
                    r = Result.ConnectionError;
                    err = e.Message;
                }
                lock (m_lock)
                {
                    downloadHandler.text = body;
                    m_error = err;
                    m_result = r;
                    op.isDone = true;
                }
            });
            return op;
        }

        /// <summary>
        /// Empty here, while Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
