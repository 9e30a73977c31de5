/*
 * Serves HTTP on localhost port 8000 and hands each request body to a new RequestProcessor,
 * returning its text reply as plain text. Start opens the listener and launches ListenForRequests
 * on a background task. That loop awaits each incoming context and passes it to ProcessRequest on
 * the thread pool, so requests can run concurrently. ProcessRequest screens the Origin header,
 * adds CORS headers and answers preflights before it reads the body. Log and status messages go
 * out through the two events, which may therefore be raised on background threads.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LiveLink.BL
{
    class HttpServer
    {
        #region Vars

        private HttpListener _httpListener;
        /// <summary>
        /// While true, the accept loop keeps running and its errors are logged.
        /// </summary>
        private bool _isListening;
        public event EventHandler<string> HttpServerLog;
        public event EventHandler<string> HttpServerUpdateStatus;

        #endregion

        #region Http Listener Functions (start, request process)

        /// <summary>
        /// this function primary task is to start http listener
        /// </summary>
        public void Start()
        {
            // Setup failures, such as the port already being in use, are reported through both
            // events rather than thrown to the caller.
            try
            {
                string port = "8000";
                string baseAddress = "http://localhost:" + port + "/";
                _httpListener = new HttpListener();
                _httpListener.Prefixes.Add(baseAddress);
                _httpListener.Start();
                // Must be set before the loop starts, or ListenForRequests would exit at once.
                _isListening = true;

                HttpServerLog?.Invoke(this, $"Server started on {baseAddress}");
                HttpServerUpdateStatus?.Invoke(this, $"Listening on {baseAddress}");

                // Start accepting requests
                _ = Task.Run(async () => await ListenForRequests());
            }
            catch (Exception ex)
            {
                HttpServerLog?.Invoke(this, $"Error starting server: {ex.Message}");
                HttpServerUpdateStatus?.Invoke(this, $"Error starting server");
            }
        }

        private async Task ListenForRequests()
        {
            while (_isListening && _httpListener != null)
            {
                try
                {
                    var context = await _httpListener.GetContextAsync();
                    // Not awaited, so the loop returns at once to accept the next request.
                    _ = Task.Run(() => ProcessRequest(context));
                }
                catch (Exception ex)
                {
                    // After listening stops, exceptions from the pending accept are ignored; while
                    // listening, they are logged and the loop carries on.
                    if (_isListening)
                    {
                        HttpServerLog?.Invoke(this, $"Server error: {ex.Message}");
                    }
                }
            }
        }
        /// <summary>
        /// Being async void, it lets no exception reach the caller, so the outer catch is the only
        /// place failures end up.
        /// </summary>
        private async void ProcessRequest(HttpListenerContext context)
        {
            try
            {
                // Refuse pages from other hosts, so that no foreign page can send messages
                string origin = context.Request.Headers["Origin"];
                if (origin != null && !(Uri.TryCreate(origin, UriKind.Absolute, out Uri originUri) && originUri.IsLoopback))
                {
                    context.Response.StatusCode = 403;
                    context.Response.Close();
                    return;
                }

                // Add CORS headers to fix "Failed to fetch" errors
                context.Response.AddHeader("Access-Control-Allow-Origin", origin ?? "http://localhost");  // Allow pages of this machine
                context.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
                context.Response.AddHeader("Access-Control-Allow-Headers", "Origin, X-Requested-With, Content-Type, Accept, Authorization");
                context.Response.AddHeader("Server", "LiveLink Server");

                // Handle OPTIONS preflight requests
                if (context.Request.HttpMethod == "OPTIONS")
                {
                    // Preflights get headers only; their body is never read and no processor is
                    // created.
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                    return;
                }

                var response = context.Response;

                string requestData;
                // The body is decoded with the encoding declared in the request.
                using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                {
                    requestData = reader.ReadToEnd();
                }

                // A new processor for each request, so no state carries over between requests
                // through it.
                var objRequestProcessor = new RequestProcessor();

                objRequestProcessor.DisplayLogInGUI += new RequestProcessor.DisplayLog(ObjRequestProcessor_DisplayLogInGUI);
                string responseText;

                try
                {
                    responseText = await objRequestProcessor.ProcessRequest(requestData);
                }
                catch (Exception ex)
                {
                    // Processor failures still return status 200, with a body starting with
                    // "ERROR:".
                    responseText = "ERROR:" + ex.Message;
                }

                var responseBytes = Encoding.UTF8.GetBytes(responseText);
                response.StatusCode = 200;
                response.StatusDescription = "OK";
                // Set from the UTF-8 byte count, which differs from the character count for
                // non-ASCII text.
                response.ContentLength64 = responseBytes.Length;
                response.ContentType = "text/plain";

                await response.OutputStream.WriteAsync(responseBytes, 0, responseBytes.Length);
                response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                HttpServerLog?.Invoke(this, $"Error processing request: {ex.Message}");
            }
        }

        private async void ObjRequestProcessor_DisplayLogInGUI(string msg)
        {
            // Forwards processor messages to HttpServerLog subscribers.
            HttpServerLog?.Invoke(this, msg);
        }

        #endregion
    }
}
