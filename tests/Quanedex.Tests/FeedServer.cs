using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Quanedex.Tests
{
    /// <summary>
    /// Serves the files of a folder over http on this machine's loopback address, as a web server
    /// serves an exported feed.
    /// </summary>
    internal sealed class FeedServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public FeedServer(string root)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var path = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                    if (path.EndsWith(".bin"))
                    {
                        await Task.Delay(BlobDelay);
                    }

                    if (File.Exists(path))
                    {
                        var data = File.ReadAllBytes(path);
                        context.Response.ContentLength64 = data.Length;
                        context.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }

                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        /// <summary>How long each blob request waits before its answer, as on a slow line.</summary>
        public TimeSpan BlobDelay { get; set; }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
