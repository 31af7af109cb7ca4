// Stand-in for the Unity engine (not the engine itself): WWW, a web request done for real through HttpClient (file:// and plain paths read from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The request starts at construction and runs off the main thread; isDone turns true when it
    /// ends, so the game may poll it or yield it from a coroutine. A POST is sent when post data is
    /// given, with the headers given. error is null on success, else the status line or the failure.
    /// </summary>
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task task;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url, postData, headers));
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(_bytes) : string.Empty; } }
        public override bool keepWaiting { get { return !isDone; } }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (!address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = address.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(address).LocalPath : address;
                    if (File.Exists(path)) _bytes = await File.ReadAllBytesAsync(path);
                    else _error = "Couldn't open file " + path;
                    return;
                }

                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, address);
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
                using (var response = await client.SendAsync(request))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

        public void Dispose() { }
    }
}
