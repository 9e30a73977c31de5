/*
 * Bridges C# callers to native entry points on GoDll_ReferenceHelper. Each string argument is
 * passed as a null-terminated UTF-8 byte array. Every call except the error query goes to either
 * the m-prefixed or the plain entry point, depending on useMultiWP. Integer results count as
 * success only when they equal 1, and returned native string pointers are read back as ANSI text.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace LiveLink.BL
{
    class GoDll_Wrapper
    {
       
        /// <summary>
        /// Read on each call, so changing it switches the entry points used from the next call on;
        /// it starts out selecting the m-prefixed set.
        /// </summary>
        public bool useMultiWP = true;

        public bool wrapper_RestoreSession(string sessionPath)
        {
            bool loggedIn = false;
            // The native side receives raw bytes, so the trailing 0 marks the end of the string.
            byte[] arg1 = [.. Encoding.UTF8.GetBytes(sessionPath), 0];

            // Only a return value of exactly 1 gives true; any other value, such as 0 or -1, gives
            // false.
            if (useMultiWP)
                loggedIn = GoDll_ReferenceHelper.mrestoreSession(arg1) == 1 ? true : false;
            else
                loggedIn = GoDll_ReferenceHelper.restoreSession(arg1) == 1 ? true : false;

            return loggedIn;
        }

        public bool wrapper_Login(string qrFilename, string sessionPath)
        {
            bool loggedIn = false;
            byte[] arg1 = [.. Encoding.UTF8.GetBytes(qrFilename), 0];
            byte[] arg2 = [.. Encoding.UTF8.GetBytes(sessionPath), 0];

            if (useMultiWP)
                loggedIn = GoDll_ReferenceHelper.mlogin(arg1, arg2) == 1 ? true : false;
            else
                loggedIn = GoDll_ReferenceHelper.login(arg1, arg2) == 1 ? true : false;

            return loggedIn;
        }

        public string wrapper_SendWhatsapp(int msgType, string mobileNo, string tmsg)
        {
            string result="";
            byte[] arg1 = [.. Encoding.UTF8.GetBytes(mobileNo), 0];
            byte[] arg2 = [.. Encoding.UTF8.GetBytes(tmsg), 0];

            // PtrToStringAnsi reads bytes up to the first null, and a zero pointer gives a null
            // result.
            if (useMultiWP)
                result = Marshal.PtrToStringAnsi(GoDll_ReferenceHelper.msendWP(msgType, arg1, arg2));
            else
                result = Marshal.PtrToStringAnsi(GoDll_ReferenceHelper.sendWP(msgType, arg1, arg2));

            return result;
        }

        public bool wrapper_IsConnected()
        {
            bool isConnected = false;
            
            if(useMultiWP)
                isConnected = GoDll_ReferenceHelper.mIsConnected() == 1 ? true : false;
            else
                isConnected = GoDll_ReferenceHelper.IsConnected() == 1 ? true : false;
            return isConnected;
        }

        public void wrapper_Disconnect()
        {
            if (useMultiWP)
                GoDll_ReferenceHelper.mDisconnectWP();
            else
                GoDll_ReferenceHelper.DisconnectWP();
        }

        public void wrapper_Logout()
        {
            if (useMultiWP)
                GoDll_ReferenceHelper.mLogoutWP();
            else
                GoDll_ReferenceHelper.LogoutWP();
        }

        public string wrapper_GetLastError()
        {
            // GetError has a single entry point, so useMultiWP does not affect it.
            return Marshal.PtrToStringAnsi(GoDll_ReferenceHelper.GetError());
        }
    }
}
