// Stand-in for the Unity engine (UnityEngine.Networking, WWW): written from the scripts' calls and Unity's public documentation.
// file:// (any case) reads local files; http(s)://host/path?query is fetched from Engine.ServerAddress + "/" + host + path?query.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // The whole body is fetched when the request is sent; it is then delivered 64 KiB a frame (a local file
    // on the next frame), so that downloadProgress rises before isDone. Failing to connect is done at once.
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        const int Chunk = 64 * 1024;
        /// <summary>
        /// Requests here give up after 60 seconds and fail with "Request timeout"; Unity's
        /// UnityWebRequest.timeout defaults to 0, which means no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(60) };

        byte[] body = new byte[0];
        int sentFrame = -1;
        bool local, netError, finished, disposed;
        long code;
        string err;
        UnityWebRequestAsyncOperation op;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sentFrame >= 0) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            sentFrame = Time.frameCount;
            op = new UnityWebRequestAsyncOperation(this);
            // Fetch blocks until the whole body has arrived, so SendWebRequest returns only then;
            // Unity's SendWebRequest returns at once and downloads in the background.
            Fetch();
            Poll();
            return op;
        }

        void Fetch()
        {
            string u = url ?? "";
            if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = u.Substring(7);
                local = true;
                if (File.Exists(path)) { body = File.ReadAllBytes(path); code = 200; }
                else Fail("Cannot connect to destination host");
                return;
            }
            if (!Uri.TryCreate(u, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https")) { Fail("Malformed URL"); return; }
            if (string.IsNullOrEmpty(Engine.ServerAddress)) { Fail("Cannot resolve destination host"); return; }
            try
            {
                using (var req = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), Engine.ServerAddress.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery))
                using (var resp = client.Send(req))
                using (var s = resp.Content.ReadAsStream())
                using (var m = new MemoryStream())
                {
                    s.CopyTo(m);
                    body = m.ToArray();
                    code = (long)resp.StatusCode;
                    if (code >= 400) err = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
                }
            }
            catch (HttpRequestException) { Fail("Cannot connect to destination host"); }
            catch (IOException) { Fail("Cannot connect to destination host"); }
            catch (TaskCanceledException) { Fail("Request timeout"); }
        }

        void Fail(string message) { netError = true; err = message; body = new byte[0]; code = 0; }

        long Delivered => finished ? body.Length : sentFrame < 0 ? 0 : local && Time.frameCount > sentFrame ? body.Length
            : Math.Min(body.Length, (long)(Time.frameCount - sentFrame) * Chunk);

        // Done once the whole body is delivered (at the earliest on the next frame), or once disposed in flight (aborted).
        bool Poll()
        {
            if (finished) return true;
            if (sentFrame < 0) return false;
            if (disposed) Fail("Request aborted");
            if (!netError && (Time.frameCount <= sentFrame || Delivered < body.Length)) return false;
            finished = true;
            if (downloadHandler != null) downloadHandler.Receive(netError ? null : body, !netError && code < 400);
            // Completion is reached only here, so it happens when isDone, downloadProgress, error
            // or an error flag is read, also through the async operation; Unity finishes a request
            // on its own, whether or not anything reads it.
            op.InvokeCompleted();
            return true;
        }

        public bool isDone => Poll();
        public float downloadProgress => Poll() ? 1f : sentFrame < 0 || body.Length == 0 ? 0f : Delivered / (float)body.Length;
        public bool isNetworkError => Poll() && netError;
        public bool isHttpError => Poll() && !netError && code >= 400;
        public string error => Poll() ? err : null;
        public long responseCode => code;
        public void Dispose() => disposed = true;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public bool isDone { get; private set; }
        public byte[] data => Data;
        public string text => Text;
        internal virtual byte[] Data => received;
        internal virtual string Text => Resources.Utf8(received) ?? "";
        // The body once the request is done (null after a network error); ok is false for an HTTP error.
        internal virtual void Receive(byte[] body, bool ok) { received = body; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    // The file is written when the request is done, and only when it succeeded.
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override byte[] Data => throw new NotSupportedException("Raw data access is not supported");
        internal override string Text => throw new NotSupportedException("String access is not supported");
        internal override void Receive(byte[] body, bool ok)
        {
            base.Receive(null, ok);
            if (!ok || body == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, body);
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// Both arguments are ignored, and the body goes to AudioClip.FromWav whatever its format;
        /// Unity's handler decodes the body according to audioType.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        public AudioClip audioClip { get; private set; }
        internal override void Receive(byte[] body, bool ok)
        {
            base.Receive(body, ok);
            if (ok && body != null) audioClip = AudioClip.FromWav("", body, body.Length);
        }
        public static AudioClip GetContent(UnityWebRequest www) => (www?.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    // The old download class, on the same requests; a coroutine waits on it until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        public WWW(string url)
        {
            this.url = url;
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }
        public string url { get; }
        public override bool keepWaiting => !isDone;
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public string error => request.error;
        public byte[] bytes => isDone && request.downloadHandler.data != null ? request.downloadHandler.data : new byte[0];
        public string text => isDone ? request.downloadHandler.text : "";
        // A texture of the image's size (8x8 when the data is no PNG or JPEG image).
        public Texture2D texture
        {
            get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; }
        }
        public AudioClip GetAudioClip(bool threeD) => isDone && error == null ? AudioClip.FromWav("", bytes, bytes.Length) : null;
        /// <summary>
        /// threeD and audioType are ignored, and the clip comes from the same FromWav path as
        /// GetAudioClip; Unity's WWW uses audioType to choose the decoder.
        /// </summary>
        public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType) => GetAudioClip(threeD);
        public void Dispose() => request.Dispose();
    }
}
