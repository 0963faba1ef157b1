// Stand-in for the product's package server (not available here): a small HTTP server on
// 127.0.0.1 that serves a folder laid out as <productId>/<release folder>/<package file>.
//   GET /versions?productId=N      releases of product N as JSON (productId, version, branch, PACKAGE_SIZE)
//   GET /package?dir=N/R           the package file name in that folder (404 when the folder is missing)
//   GET /file?dir=N/R&name=F       the file, with its Content-Length
//   GET /login?userId=U&token=T    200 when the pair is one the server was started with, else 403
// Start: mono PackageServer.exe FOLDER PORT [USER:TOKEN ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace PackageServer
{
    public class PackageServer
    {
        private readonly string _root;
        private readonly IDictionary<string, string> _users;
        private readonly HttpListener _listener = new HttpListener();

        public PackageServer(string root, int port, IDictionary<string, string> users)
        {
            _root = Path.GetFullPath(root);
            _users = users;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            var users = args.Skip(2).Select(a => a.Split(new[] { ':' }, 2)).ToDictionary(p => p[0], p => p[1]);
            var server = new PackageServer(args[0], int.Parse(args[1]), users);
            server.Start();
            Console.WriteLine($"Serving {args[0]} on http://127.0.0.1:{args[1]}/");
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            using (HttpListenerResponse response = context.Response)
            {
                try
                {
                    Handle(context.Request, response);
                }
                catch (Exception)
                {
                    response.StatusCode = 500;
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var query = request.QueryString;
            switch (request.Url.AbsolutePath)
            {
                case "/versions":
                    string productDir = Local(query["productId"]);
                    var releases = !Directory.Exists(productDir) ? new object[0] : Directory.GetDirectories(productDir).OrderBy(d => d).Select(d => new
                    {
                        productId = int.Parse(query["productId"]),
                        version = Path.GetFileName(d),
                        branch = Path.GetFileName(d),
                        PACKAGE_SIZE = Directory.GetFiles(d).Select(f => new FileInfo(f).Length).FirstOrDefault()
                    }).ToArray<object>();
                    Write(response, JsonConvert.SerializeObject(releases));
                    break;
                case "/package":
                    string dir = Local(query["dir"]);
                    if (!Directory.Exists(dir)) { response.StatusCode = 404; return; }
                    Write(response, Path.GetFileName(Directory.GetFiles(dir).OrderBy(f => f).First()));
                    break;
                case "/file":
                    string file = Local(Path.Combine(query["dir"], query["name"]));
                    if (!File.Exists(file)) { response.StatusCode = 404; return; }
                    using (var stream = File.OpenRead(file))
                    {
                        response.ContentLength64 = stream.Length;
                        stream.CopyTo(response.OutputStream);
                    }
                    break;
                case "/login":
                    bool known = _users.TryGetValue(query["userId"] ?? "", out string token) && token == query["token"];
                    response.StatusCode = known ? 200 : 403;
                    break;
                default:
                    response.StatusCode = 404;
                    break;
            }
        }

        /// <summary>A path inside the served folder; anything that leaves it is refused.</summary>
        private string Local(string relative)
        {
            string path = Path.GetFullPath(Path.Combine(_root, (relative ?? "").Replace('\\', '/')));
            if (!path.StartsWith(_root)) throw new UnauthorizedAccessException(relative);
            return path;
        }

        private static void Write(HttpListenerResponse response, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
