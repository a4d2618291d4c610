// Stand-in for the servers the code posts JSON to (the BPM workflow server, the attendance and
// recruiting sync services): an HttpListener on 127.0.0.1 that records each request and answers with
// the body its caller set for that path (404 when none is set).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public class HttpStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();
        private readonly List<RecordedRequest> requests = new List<RecordedRequest>();

        public HttpStandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>http://127.0.0.1:port, without a trailing slash.</summary>
        public string BaseUrl { get; }

        /// <summary>Answer requests to this path (e.g. "/api/data") with this body.</summary>
        public void Answer(string path, string body)
        {
            lock (answers)
                answers[path] = body;
        }

        public List<RecordedRequest> Requests
        {
            get
            {
                lock (requests)
                    return requests.ToList();
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                lock (requests)
                    requests.Add(new RecordedRequest { Method = context.Request.HttpMethod, Path = path, Query = context.Request.Url.Query, ContentType = context.Request.ContentType, Body = body });
                string answer;
                lock (answers)
                    answers.TryGetValue(path, out answer);
                byte[] data = Encoding.UTF8.GetBytes(answer ?? "no answer set for " + path);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json;charset=utf-8";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class RecordedRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Query { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }
    }
}
