/*
 * Sends one message per request: it splits a form-encoded body into msgType, mobileNo and tmsg,
 * reports through DisplayLogInGUI before and after, and hands the send to a GoDll_Wrapper,
 * returning either the client's reply or "ERROR:" plus the wrapper's last error.
 */
using System.Threading.Tasks;
using System.Web;

namespace LiveLink.BL
{
    class RequestProcessor
    {
        #region Vars

        public delegate void DisplayLog(string msg);
        public event DisplayLog DisplayLogInGUI;

        #endregion

        /// <summary>
        /// sends the message that the form pairs msgType, mobileNo and tmsg carry, and returns the client's result
        /// </summary>
        public async Task<string> ProcessRequest(string requestData)
        {
            var objGoDll_Wrapper = new GoDll_Wrapper();
            // Values are percent-decoded, so "Tom%20%26%20Jerry" becomes "Tom & Jerry"; a missing
            // key gives null.
            var fields = HttpUtility.ParseQueryString(requestData);
            // int.Parse throws when msgType is absent or not a number, and the exception leaves
            // this method uncaught.
            int msgType = int.Parse(fields["msgType"]);
            string mobileNo = fields["mobileNo"];
            string tmsg = fields["tmsg"];

            DisplayLogInGUI?.Invoke($"Sending '{tmsg}' (type {msgType}) to {mobileNo}");

            string result;
            if (!objGoDll_Wrapper.wrapper_IsConnected())
                result = "ERROR:" + objGoDll_Wrapper.wrapper_GetLastError();
            else
            {
                result = objGoDll_Wrapper.wrapper_SendWhatsapp(msgType, mobileNo, tmsg);
                // A null or empty reply from the send counts as failure, so the caller gets the
                // last error instead.
                if (string.IsNullOrEmpty(result))
                    result = "ERROR:" + objGoDll_Wrapper.wrapper_GetLastError();
            }

            DisplayLogInGUI?.Invoke($"Result for {mobileNo}: {result}");
            return result;
        }
    }
}
