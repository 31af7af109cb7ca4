// Stand-in for the Unity engine's WWW (not the engine itself): a web request over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts the request at construction (GET, or POST when there is a body) and finishes in the
    /// background; isDone turns true when it has, and a coroutine may yield it. A file:// address
    /// or a plain path reads the file.
    /// </summary>
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task task;
        byte[] data = new byte[0];
        string err;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(() => Run(url, postData, headers));
        }

        async Task Run(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (!address.StartsWith("http://") && !address.StartsWith("https://"))
                {
                    string path = address.StartsWith("file://") ? new Uri(address).LocalPath : address;
                    data = File.ReadAllBytes(path);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone ? data : new byte[0]; } }
        public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(data) : string.Empty; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { }
    }
}
