/*
 * Walks one GoDll_Wrapper through login, disconnect, restore and logout in a temp directory,
 * checking the connection state, the session file and the last error at each step, then repeats
 * login, restore and disconnect with useMultiWP set to false. The assembly attribute turns off
 * parallel tests, since these tests share login state and the server's port.
 */
using System.IO;
using LiveLink.BL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiveLink.Tests
{
    public class SessionTests
    {
        [Fact]
        public void LoginDisconnectRestoreLogoutAndLegacyDisconnect()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string sessionPath = Path.Combine(dir, "session.dat");
            var objGoDll_Wrapper = new GoDll_Wrapper();

            Assert.True(objGoDll_Wrapper.wrapper_Login(Path.Combine(dir, "qrcode.png"), sessionPath));
            Assert.True(File.Exists(sessionPath));
            Assert.True(objGoDll_Wrapper.wrapper_IsConnected());
            objGoDll_Wrapper.wrapper_Disconnect();
            Assert.False(objGoDll_Wrapper.wrapper_IsConnected());
            // Disconnect keeps the session file, so the restore here succeeds.
            Assert.True(objGoDll_Wrapper.wrapper_RestoreSession(sessionPath));

            objGoDll_Wrapper.wrapper_Logout();
            Assert.False(objGoDll_Wrapper.wrapper_IsConnected());
            Assert.False(File.Exists(sessionPath));
            // Logout deleted the file, so restore fails and names the missing path in the last
            // error.
            Assert.False(objGoDll_Wrapper.wrapper_RestoreSession(sessionPath));
            Assert.Equal("no saved session at " + sessionPath, objGoDll_Wrapper.wrapper_GetLastError());

            // The same directory and session path are reused, since logout left neither file
            // behind.
            var objLegacyWrapper = new GoDll_Wrapper { useMultiWP = false };
            Assert.True(objLegacyWrapper.wrapper_Login(Path.Combine(dir, "qrcode.png"), sessionPath));
            Assert.True(objLegacyWrapper.wrapper_RestoreSession(sessionPath));
            objLegacyWrapper.wrapper_Disconnect();
            Assert.False(objLegacyWrapper.wrapper_IsConnected());
        }
    }
}
