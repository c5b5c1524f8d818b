// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine), on HttpClient: the request
// runs synchronously inside SendWebRequest, so the operation is done when first checked. Only
// loopback hosts are contacted; any other host fails as unreachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        HttpRequestMessage _Message;
        Dictionary<string, string> _Headers;

        public int timeout { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(HttpMethod method, string uri, HttpContent content)
        {
            _Message = new HttpRequestMessage(method, uri) { Content = content };
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri, null);

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            new UnityWebRequest(HttpMethod.Post, uri, new FormUrlEncodedContent(formFields));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (!_Message.RequestUri.IsLoopback)
            {
                Fail("Cannot resolve destination host");
                return new UnityWebRequestAsyncOperation();
            }
            using var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using var response = Client.Send(_Message, cts.Token);
                responseCode = (long)response.StatusCode;
                _Headers = new Dictionary<string, string>();
                foreach (var h in response.Headers) _Headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) _Headers[h.Key] = string.Join(", ", h.Value);
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    downloadHandler.text = reader.ReadToEnd();
                }
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                // The message holds only the version and the numeric code; Unity's message for
                // this case also carries the reason phrase.
                if (result == Result.ProtocolError) error = "HTTP/1.1 " + responseCode;
            }
            catch (OperationCanceledException)
            {
                Fail("Request timeout");
            }
            catch (HttpRequestException)
            {
                Fail("Cannot connect to destination host");
            }
            return new UnityWebRequestAsyncOperation();
        }

        void Fail(string message)
        {
            result = Result.ConnectionError;
            error = message;
        }

        public Dictionary<string, string> GetResponseHeaders() => _Headers;

        public void Dispose() => _Message.Dispose();
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    /// <summary>Already done when returned; yielding it in a coroutine resumes at once.</summary>
    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        public override bool keepWaiting => false;
    }
}
