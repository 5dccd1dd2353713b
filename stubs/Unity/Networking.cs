// Stand-in for the Unity engine's UnityWebRequest and WWWForm; not the real engine. A request
// hands on to a shared HttpClient; the caller polls isDone from its frames.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    /// <summary>
    /// This stub's operation is empty, unlike the engine's, which has isDone, progress and a
    /// completed event, so callers here poll the request itself.
    /// </summary>
    public class UnityWebRequestAsyncOperation
    {
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();

        readonly string url;
        readonly WWWForm form;
        Task task;
        Result outcome;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }

        public bool isDone => task != null && task.IsCompleted;
        public Result result => isDone ? outcome : Result.InProgress;

        UnityWebRequest(string url, WWWForm form)
        {
            this.url = url;
            this.form = form;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, formData);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Task.Run(Send);
            return new UnityWebRequestAsyncOperation();
        }

        async Task Send()
        {
            try
            {
                using HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    outcome = Result.Success;
                }
                else
                {
                    outcome = Result.ProtocolError;
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                error = e.Message;
            }
        }
    }
}
