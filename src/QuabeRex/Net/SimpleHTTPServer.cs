/*
 * Serves files from one folder over HTTP. Start opens an HttpListener for any host name on the
 * port and starts the worker threads. Each thread blocks on that listener, maps the request path
 * to a file under the root, and writes the file's bytes or a 404. Stop closes the listener, which
 * makes each waiting thread's GetContext fail so the thread returns. A later Start builds a new
 * listener and new threads.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace QuabeRex.Net
{
    /// <summary>
    /// A small HTTP server that serves the files under a folder (GET /path/in/folder) on a port, with
    /// a number of worker threads, so files on the device can be fetched from another machine.
    /// </summary>
    public class SimpleHTTPServer
    {
        private readonly string _rootPath;
        private readonly int _port;
        private readonly int _threadCount;
        private HttpListener _listener;
        private Thread[] _threads;

        public SimpleHTTPServer(string rootPath, int port, int threadCount)
        {
            // The root is made absolute so that Serve can compare it, as text, with the absolute
            // paths built from requests.
            _rootPath = Path.GetFullPath(rootPath);
            _port = port;
            _threadCount = Math.Max(1, threadCount);
        }

        public bool IsRunning
        {
            get { return _listener != null && _listener.IsListening; }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://*:" + _port + "/");
            _listener.Start();
            _threads = new Thread[_threadCount];
            for (int index = 0; index < _threadCount; index++)
            {
                _threads[index] = new Thread(Listen);
                // Background threads do not keep the process running after the rest of the program
                // has ended.
                _threads[index].IsBackground = true;
                // Each thread gets the listener as its argument, so it keeps using that instance
                // even after Stop clears the field or Start replaces it.
                _threads[index].Start(_listener);
            }
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        private void Listen(object state)
        {
            HttpListener listener = (HttpListener)state;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once the listener is closed, and returning here is how
                    // Stop ends the worker threads.
                    return;
                }
                try
                {
                    Serve(context);
                }
                catch (Exception e)
                {
                    MTDebug.LogError("[SimpleHTTPServer] " + e.Message);
                }
                finally
                {
                    // Closing in finally sends the response even when Serve threw or only set a
                    // status code, so the client is not left waiting.
                    context.Response.Close();
                }
            }
        }

        private void Serve(HttpListenerContext context)
        {
            // Example: "/docs/a%20b.txt" becomes "docs/a b.txt" and is then combined with the
            // root.
            string relativePath = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(_rootPath, relativePath));
            // A resolved path that does not begin with the root text, such as one climbing out
            // with "../", gets 404, as does a path naming no existing file.
            if (!path.StartsWith(_rootPath, StringComparison.Ordinal) || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(path);
            context.Response.ContentType = "application/octet-stream";
            // The length is set before the body is written, because the headers go out with the
            // first bytes.
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
