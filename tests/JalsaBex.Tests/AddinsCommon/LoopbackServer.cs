using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace JalsaBex.Tests.AddinsCommon
{
    /// <summary>A request as the test server received it.</summary>
    public sealed class ReceivedRequest
    {
        public string Method { get; set; }
        public string PathAndQuery { get; set; }
        /// <summary>
        /// The raw Authorization header value, such as "Bearer access-1", or null when the request
        /// sent none.
        /// </summary>
        public string Authorization { get; set; }
        public string Body { get; set; }
    }

    /// <summary>An answer the test server gives.</summary>
    public sealed class Answer
    {
        /// <summary>
        /// Defaults to 200, so Ok needs only the body.
        /// </summary>
        public int Status { get; set; } = 200;
        /// <summary>
        /// Null gives an empty body sent without a JSON content type.
        /// </summary>
        public string Json { get; set; }
        /// <summary>
        /// Extra response headers, such as Retry-After or x-pagination, added exactly as given.
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public static Answer Ok(string json) => new Answer { Json = json };

        public static Answer Error(int status, string json = null) => new Answer { Status = status, Json = json };
    }

    /// <summary>
    /// Serves the answers a test gives it from 127.0.0.1 on a free port, and keeps the requests it received.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<ReceivedRequest, Answer> respond;

        public LoopbackServer(Func<ReceivedRequest, Answer> respond)
        {
            this.respond = respond;
            // Port 0 makes the system choose a free port. The probe is stopped so that
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash.
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // The serving loop runs in the background and is not awaited, so the constructor
            // returns once the listener has started.
            Task.Run(ServeAsync);
        }

        public string BaseUrl { get; }

        public ConcurrentQueue<ReceivedRequest> Requests { get; } = new ConcurrentQueue<ReceivedRequest>();

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener makes this wait throw, which ends the loop.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                var request = new ReceivedRequest
                {
                    Method = context.Request.HttpMethod,
                    PathAndQuery = Uri.UnescapeDataString(context.Request.Url.PathAndQuery),
                    Authorization = context.Request.Headers["Authorization"],
                    Body = body
                };
                // Enqueued before respond runs, so an answer function can already see this request
                // in Requests.
                Requests.Enqueue(request);

                // respond must return an Answer, since it is used without a null check.
                var answer = respond(request);
                context.Response.StatusCode = answer.Status;
                foreach (var header in answer.Headers)
                {
                    context.Response.AddHeader(header.Key, header.Value);
                }

                var bytes = Encoding.UTF8.GetBytes(answer.Json ?? string.Empty);
                if (answer.Json != null)
                {
                    context.Response.ContentType = "application/json; charset=utf-8";
                }

                // The content length is set before writing, so a null Json sends zero bytes and
                // Close completes the response.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing the listener also stops the background loop through the exception from
            // GetContextAsync.
            listener.Close();
        }
    }
}
