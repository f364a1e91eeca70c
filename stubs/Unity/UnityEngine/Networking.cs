// Stand-in for UnityEngine.Networking (UnityWebRequest, handlers, UnityWebRequestTexture), WWWForm and WWW; not Unity's code.
// Real HTTP through System.Net.Http; file:// URLs (and, for WWW, local paths) are read from disk. A request runs on
// a task the frame loop waits for; its outcome lands on the main thread at the next frame, so a coroutine that
// yields on SendWebRequest resumes there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        static readonly HttpClient client = new(new SocketsHttpHandler { UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> requestHeaders = new();
        Dictionary<string, string> responseHeaders = new();
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation operation;
        volatile bool aborted;
        bool disposed;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds before the request gives up ("Request timeout"); 0 waits for ever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler = null, UploadHandler uploadHandler = null)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

        public static UnityWebRequest Get(string uri) => new(uri, kHttpVerbGET, new DownloadHandlerBuffer());
        /// <summary>Has no download handler, as the engine's: the body is dropped unless the caller sets one.</summary>
        public static UnityWebRequest Delete(string uri) => new(uri, kHttpVerbDELETE);
        /// <summary>Sends postData as raw UTF-8 with that content type.</summary>
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var headers = formData.headers;
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = headers["Content-Type"] });
            foreach (var h in headers) if (h.Key != "Content-Type") request.SetRequestHeader(h.Key, h.Value);
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with an empty name");
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify its headers");
            requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new(name, value ?? ""));
        }
        public string GetRequestHeader(string name) => requestHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        public Dictionary<string, string> GetResponseHeaders() => new(responseHeaders, StringComparer.OrdinalIgnoreCase);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again");
            operation = new UnityWebRequestAsyncOperation(this);
            string target = url, verb = method, contentType = GetRequestHeader("Content-Type") ?? uploadHandler?.contentType;
            var headers = requestHeaders.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)).ToList();
            var body = uploadHandler?.data;
            var handler = downloadHandler;
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            var token = cancel.Token;
            Player.Track(Task.Run(async () =>
            {
                var outcome = await Fetch(target, verb, headers, body, contentType, token);
                Player.Post(() => Finish(outcome, handler));
            }));
            return operation;
        }

        public void Abort() { if (operation != null && !isDone) { aborted = true; cancel.Cancel(); } }
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        sealed class Outcome { public long Code; public byte[] Data; public string Status, Error; public Dictionary<string, string> Headers; }

        async Task<Outcome> Fetch(string target, string verb, List<KeyValuePair<string, string>> headers, byte[] body, string contentType, CancellationToken token)
        {
            try
            {
                if (!Uri.TryCreate(target, UriKind.Absolute, out var uri)) return new Outcome { Error = "Cannot resolve destination host" };
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath) ? new Outcome { Code = 200, Data = await File.ReadAllBytesAsync(uri.LocalPath, token) } : new Outcome { Error = "Cannot connect to destination host" };
                using var message = new HttpRequestMessage(new HttpMethod(verb), uri);
                foreach (var h in headers)
                    if (!h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (body != null || contentType != null)
                {
                    message.Content = new ByteArrayContent(body ?? Array.Empty<byte>());
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                }
                using var response = await client.SendAsync(message, token);
                var data = await response.Content.ReadAsByteArrayAsync(token);
                var all = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) all[h.Key] = string.Join(", ", h.Value);
                int code = (int)response.StatusCode;
                return new Outcome { Code = code, Data = data, Headers = all, Status = $"HTTP/{response.Version.Major}.{response.Version.Minor} {code} {response.ReasonPhrase}" };
            }
            catch (OperationCanceledException) { return new Outcome { Error = aborted ? "Request aborted" : "Request timeout" }; }
            catch (HttpRequestException e)
            {
                return new Outcome
                {
                    Error = e.HttpRequestError switch
                    {
                        HttpRequestError.NameResolutionError => "Cannot resolve destination host",
                        HttpRequestError.SecureConnectionError => "Unable to complete SSL connection",
                        HttpRequestError.ResponseEnded => "Received no data in response",
                        HttpRequestError.InvalidResponse or HttpRequestError.HttpProtocolError => "Failed to receive data",
                        _ => "Cannot connect to destination host",
                    }
                };
            }
            catch (Exception) { return new Outcome { Error = "Unknown Error" }; }
        }

        // On the main thread: the whole outcome becomes visible at once, then the operation completes.
        void Finish(Outcome o, DownloadHandler handler)
        {
            responseCode = o.Code;
            responseHeaders = o.Headers ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (o.Error != null) { result = Result.ConnectionError; error = o.Error; }
            else
            {
                handler?.Receive(o.Data, o.Code < 400);
                if (o.Code >= 400) { result = Result.ProtocolError; error = o.Status; }
                else if (handler?.error != null) { result = Result.DataProcessingError; error = "Data Processing Error, see Download Handler error"; }
                else result = Result.Success;
            }
            isDone = true;
            operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] received;
        public bool isDone { get; private set; }
        public byte[] data => received;
        public string text => received == null ? "" : Encoding.UTF8.GetString(received);
        public string error { get; protected set; }
        internal virtual void Receive(byte[] bytes, bool ok) { received = bytes; isDone = true; }
        public virtual void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }
    /// <summary>Decodes the body (PNG/JPG) into a Texture2D when the response is not an HTTP error.</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored in this stub, so every downloaded texture comes out the
        /// same. In Unity, passing false makes a texture whose pixels script cannot read back.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] bytes, bool ok)
        {
            base.Receive(bytes, ok);
            if (!ok) return;
            var t = new Texture2D(2, 2);
            if (t.LoadImage(bytes ?? Array.Empty<byte>())) texture = t; else error = "Failed to decode the downloaded image";
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable));
    }
}

namespace UnityEngine
{
    /// <summary>Form fields for a POST: URL-encoded when it holds only fields, multipart/form-data once a file is added.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mimeType)> fields = new();
        readonly string boundary = "form-boundary-" + Guid.NewGuid().ToString("N");
        bool containsFiles;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            fields.Add((fieldName, contents ?? Array.Empty<byte>(), fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }
        public Dictionary<string, string> headers => new() { ["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                if (!containsFiles)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.value)))));
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{f.name}\"");
                    Write(f.fileName == null ? "\r\n\r\n" : $"; filename=\"{f.fileName}\"\r\nContent-Type: {f.mimeType}\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    Write("\r\n");
                }
                Write($"--{boundary}--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The legacy downloader: a GET started at once; yield on it until isDone. Takes http(s) and file:// URLs or a local path.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;
        public WWW(string url)
        {
            this.url = url;
            var target = !url.Contains("://") && Path.IsPathRooted(url) ? new Uri(Path.GetFullPath(url)).AbsoluteUri : url;
            request = Networking.UnityWebRequest.Get(target);
            request.SendWebRequest();
        }
        public string url { get; }
        public bool isDone => request.isDone;
        public override bool keepWaiting => !request.isDone;
        public string error => request.isDone && request.result != Networking.UnityWebRequest.Result.Success ? request.error : null;
        public byte[] bytes => request.downloadHandler.data ?? Array.Empty<byte>();
        public string text => request.downloadHandler.text;
        /// <summary>A new texture each time; data that is not an image gives the engine's 8x8 placeholder.</summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void Dispose() => request.Dispose();
    }
}
