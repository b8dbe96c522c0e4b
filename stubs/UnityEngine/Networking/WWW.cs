// Stand-in for Unity's WWW and WWWForm: working replacement (local paths, file:// URLs and plain-bundle folders read from disk; http(s) sent with HttpClient), written for this headless build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    // The request completes in the constructor (game time does not pass while it runs), so a yield on it does not wait.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string folder;
        byte[] data = new byte[0];
        AssetBundle bundle;

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public byte[] bytes { get { return folder != null ? AssetBundle.Pack(folder) : data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        /// <summary>
        /// This always returns a new 8x8 texture named after the URL, and the downloaded bytes are
        /// never decoded. Unity builds the texture from the downloaded image data.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(url) }; } }
        public AssetBundle assetBundle { get { return bundle ?? (bundle = folder != null ? AssetBundle.LoadFromFile(folder) : error == null ? AssetBundle.LoadFromMemory(data) : null); } }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    if (postData != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    if (headers != null)
                        foreach (var h in headers)
                            if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                    var resp = client.Send(req);
                    data = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    return;
                }
                string path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
                if (Directory.Exists(path)) folder = path;
                else if (File.Exists(path)) data = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
            catch (Exception e) { error = e.GetBaseException().Message; }
        }

        /// <summary>
        /// This does nothing here. In Unity, Dispose aborts a request still in progress and frees
        /// its resources.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}
