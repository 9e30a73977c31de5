/*
 * Starts the console host: it restores the session from session.dat or falls back to a QR-code
 * login, starts the HTTP server with its log and status events echoed to the console, then blocks
 * on one input line. Typing "logout" ends the session; any other line only disconnects.
 */
using System;
using System.IO;
using LiveLink.BL;

namespace LiveLink
{
    class Program
    {
        static void Main(string[] args)
        {
            string sessionPath = "session.dat";
            string qrFilename = "qrcode.png";

            var objGoDll_Wrapper = new GoDll_Wrapper();
            if (!objGoDll_Wrapper.wrapper_RestoreSession(sessionPath))
            {
                Console.WriteLine($"Scan the QR code written to {Path.GetFullPath(qrFilename)}");
                // A failed login only prints the error; the server below still starts.
                if (!objGoDll_Wrapper.wrapper_Login(qrFilename, sessionPath))
                    Console.WriteLine(objGoDll_Wrapper.wrapper_GetLastError());
            }

            var objHttpServer = new HttpServer();
            objHttpServer.HttpServerLog += (sender, msg) => Console.WriteLine(msg);
            objHttpServer.HttpServerUpdateStatus += (sender, msg) => Console.WriteLine(msg);
            objHttpServer.Start();

            // Disconnect leaves session.dat in place for the next restore, while logout removes
            // it.
            if (Console.ReadLine() == "logout")
                objGoDll_Wrapper.wrapper_Logout();
            else
                objGoDll_Wrapper.wrapper_Disconnect();
        }
    }
}
