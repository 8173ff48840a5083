// Stand-in for Unity: UnityEngine.Networking.UnityWebRequest — really sends HTTP through one shared HttpClient; the
// request finishes on the player loop's thread (PlayerLoop.Post), as Unity finishes it on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4,
        }

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();
        private string _method;
        private UnityWebRequestAsyncOperation _operation;
        private bool _disposed;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>
        /// The URL can be changed after sending here, unlike Unity, which then throws. The message
        /// is built from the URL when SendWebRequest runs, so a later change does nothing.
        /// </summary>
        public string url { get; set; }

        public string method
        {
            get => _method;
            set
            {
                if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its method cannot be altered");
                if (string.IsNullOrEmpty(value)) throw new ArgumentException("Cannot set a UnityWebRequest's method to an empty or null string");
                _method = value.ToUpperInvariant();
            }
        }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        /// <summary>POSTs the form string as given, as application/x-www-form-urlencoded; an empty form sends an empty body.</summary>
        public static UnityWebRequest PostWwwForm(string uri, string form) =>
            new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form ?? "")) { contentType = "application/x-www-form-urlencoded" },
                downloadHandler = new DownloadHandlerBuffer(),
            };

        /// <summary>"key=value&amp;key2=value2", each part percent-encoded, as UTF-8 bytes.</summary>
        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields)
        {
            string form = string.Join("&", formFields.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            return Encoding.UTF8.GetBytes(form);
        }

        /// <summary>
        /// A header is accepted after sending too, unlike Unity, which throws once the request is
        /// sent. Headers are read only when SendWebRequest builds the message, so a late one is
        /// never sent.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            _headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Starts sending on a worker thread; the operation finishes on the loop's thread once the body is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            _operation = new UnityWebRequestAsyncOperation(this);
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is FormatException)
            {
                PlayerLoop.Post(() => Finish(Result.ConnectionError, "Malformed URL", null));
                return _operation;
            }
            CancellationToken token = _abort.Token;
            Task.Run(() => SendAsync(message, token));
            return _operation;
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(_method), new Uri(url, UriKind.Absolute));
            bool hasBody = uploadHandler != null && _method != "GET" && _method != "HEAD";
            if (hasBody)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                string type = _headers.FirstOrDefault(h => IsContentType(h.Key)).Value ?? uploadHandler.contentType ?? "application/octet-stream";
                message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var h in _headers)
            {
                if (IsContentType(h.Key)) continue;
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        private static bool IsContentType(string name) => string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase);

        private async Task SendAsync(HttpRequestMessage message, CancellationToken token)
        {
            Result outcome;
            string err = null;
            byte[] body = null;
            try
            {
                using (message)
                using (HttpResponseMessage response = await Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false))
                {
                    long code = (long)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (code >= 400)
                    {
                        outcome = Result.ProtocolError;
                        err = $"HTTP/{response.Version.Major}.{response.Version.Minor} {code} {response.ReasonPhrase}".TrimEnd();
                    }
                    else
                    {
                        outcome = Result.Success;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                err = "Request aborted";
            }
            catch (HttpRequestException e)
            {
                outcome = Result.ConnectionError;
                err = Find<SocketException>(e)?.SocketErrorCode == SocketError.HostNotFound
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                err = e.Message;
            }
            PlayerLoop.Post(() => Finish(outcome, err, body));
        }

        private static T Find<T>(Exception e) where T : Exception
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is T t) return t;
            }
            return null;
        }

        /// <summary>On the loop's thread: fills the download handler, then completes the operation.</summary>
        private void Finish(Result outcome, string err, byte[] body)
        {
            if (body != null && downloadHandler != null)
            {
                string processingError = downloadHandler.Receive(body, outcome == Result.Success);
                if (processingError != null && outcome == Result.Success)
                {
                    outcome = Result.DataProcessingError;
                    err = processingError;
                }
            }
            result = outcome;
            error = err;
            isDone = true;
            _operation.Finish();
        }

        /// <summary>Aborts a request still in flight and releases the handlers.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (!isDone) _abort.Cancel();
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;

        public UnityWebRequest webRequest { get; }

        internal void Finish() => Complete();
    }
}
