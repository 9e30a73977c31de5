/*
 * Exercises the HTTP server end to end on port 8000: every test shares one server started by a
 * static initializer, logs in through GoDll_Wrapper with a session in a fresh temp directory, and
 * checks replies, CORS handling and start-up errors. The send tests read the client's record of
 * sent messages from a file next to the session file.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LiveLink.BL;
using Xunit;

namespace LiveLink.Tests
{
    public class HttpServerTests
    {
        /// <summary>
        /// Started once for the whole class; the port-conflict test reads this field so the server
        /// is certain to hold port 8000 before a second one tries.
        /// </summary>
        static readonly HttpServer objHttpServer = StartServer();
        static readonly HttpClient objHttpClient = new HttpClient();
        const string url = "http://localhost:8000/";

        static HttpServer StartServer()
        {
            var objServer = new HttpServer();
            objServer.Start();
            return objServer;
        }

        static string Login()
        {
            // Each call gets its own temp directory, so a ".sent" record from an earlier test
            // cannot leak in; the QR image goes to the session path plus ".png".
            string sessionPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "session.dat");
            Assert.True(new GoDll_Wrapper().wrapper_Login(sessionPath + ".png", sessionPath));
            return sessionPath;
        }

        static async Task<string> Post(string body)
        {
            // Every reply, error replies included, is expected to be 200 with text/plain; failures
            // show only in the body.
            var response = await objHttpClient.PostAsync(url, new StringContent(body));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
            return await response.Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task SendReturnsTheClientsResultAndIsRecorded()
        {
            string sessionPath = Login();

            Assert.Equal("sent message 1 to 919800000001", await Post("msgType=0&mobileNo=919800000001&tmsg=Hello there"));
            Assert.Equal("sent message 2 to 919800000002", await Post("msgType=1&mobileNo=919800000002&tmsg=Tom%20%26%20Jerry"));
            // Each send is expected to append one line to sessionPath + ".sent": msgType, mobileNo
            // and decoded text separated by tabs, in send order.
            Assert.Equal(new[] { "0\t919800000001\tHello there", "1\t919800000002\tTom & Jerry" }, File.ReadAllLines(sessionPath + ".sent"));
        }

        [Fact]
        public async Task PreflightGetsCorsHeadersAndForeignPagesAreRefused()
        {
            var preflight = new HttpRequestMessage(HttpMethod.Options, url);
            // The allowed origin must be echoed back as the single value, not a wildcard.
            preflight.Headers.Add("Origin", "http://localhost:3000");
            var response = await objHttpClient.SendAsync(preflight);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("http://localhost:3000", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Origin")));
            Assert.True(response.Headers.Contains("Access-Control-Allow-Methods"));
            Assert.True(response.Headers.Contains("Access-Control-Allow-Headers"));
            Assert.Equal("LiveLink Server", response.Headers.Server.ToString());

            string sessionPath = Login();
            var foreignPost = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent("msgType=0&mobileNo=919800000001&tmsg=Hi") };
            foreignPost.Headers.Add("Origin", "http://example.com");
            // A foreign origin gets 403, and the absent ".sent" file shows that nothing was sent.
            Assert.Equal(HttpStatusCode.Forbidden, (await objHttpClient.SendAsync(foreignPost)).StatusCode);
            Assert.False(File.Exists(sessionPath + ".sent"));
        }

        [Fact]
        public async Task RequestErrorsAnswerErrorAndTheReason()
        {
            Login();
            // Omitting tmsg is expected to reply with the exception message after "ERROR:".
            Assert.StartsWith("ERROR:Value cannot be null", await Post("msgType=0&mobileNo=919800000001"));
            Assert.Equal("ERROR:invalid mobile number: 91980000000x", await Post("msgType=0&mobileNo=91980000000x&tmsg=Hi"));

            // A separate wrapper instance logs out here, so the test expects connection state to
            // be shared across instances.
            new GoDll_Wrapper().wrapper_Logout();
            Assert.Equal("ERROR:not connected", await Post("msgType=0&mobileNo=919800000001&tmsg=Hi"));
        }

        [Fact]
        public void SecondServerOnTheSamePortReportsError()
        {
            Assert.NotNull(objHttpServer);
            string log = null, status = null;
            var objSecondServer = new HttpServer();
            objSecondServer.HttpServerLog += (sender, msg) => log = msg;
            objSecondServer.HttpServerUpdateStatus += (sender, msg) => status = msg;

            // Start is expected not to throw on a taken port but to report the failure through
            // both events.
            objSecondServer.Start();

            Assert.StartsWith("Error starting server: ", log);
            Assert.Equal("Error starting server", status);
        }
    }
}
