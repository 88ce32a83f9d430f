using System;
using ZalviTo.WebCommunication;

namespace ZalviTo.DalsanoRemoting
{
    /// <summary>
    /// CLIENT part : serializes VRemoteMethod, posts it to remote url
    /// where DalsanoRemotingServer.ListenMethodCalling() executes it
    /// and returns the method sent back by server (Result, return pars, ExceptionMessage)
    /// </summary>
    [Serializable]
    public class DalsanoRemotingClient
    {
        private String remoteUrl;

        /// <summary>
        /// remoteScript is appended to remoteUrl only when non-empty; otherwise remoteUrl is posted
        /// to as given.
        /// </summary>
        public DalsanoRemotingClient(String remoteUrl, String remoteScript)
        {
            this.remoteUrl = remoteUrl;
            if (!String.IsNullOrEmpty(remoteScript))
            {
                this.remoteUrl = NLTexts.PathWebCombine(this.remoteUrl, remoteScript);

            }
        }

        /// <summary>
        /// CLiEnT method, wait for my Method called at server
        /// </summary>
        /// <param name="method"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public VRemoteMethod CallMethod(VRemoteMethod method, String methodName = null)
        {
            // A null method posts nothing and returns null, the same result as an unreadable
            // response.
            if (method == null)
            {
                return null;
            }
            // methodName overwrites Method on the caller's own object, so the change stays after
            // the call returns.
            if (!String.IsNullOrEmpty(methodName))
            {
                method.Method = methodName;
            }
 
            String postdata = DalsanoRemotingCore.setIVRemoteMethod(method);
            DateTime sendDateTime = DateTime.Now;
            String exceptionMsg = String.Empty;
            VRemoteMethod responseMethod = null;

            try
            {
                String remoteResult = NLWebComm.HttpSend(this.remoteUrl, postdata, out exceptionMsg);
                method.ExceptionMessage = exceptionMsg;

                // On a transport error the caller's own request object comes back with
                // ExceptionMessage set, not a server response.
                if (!String.IsNullOrEmpty(exceptionMsg))
                {
                    return method;
                }
                //-- normal behaviour
                responseMethod = DalsanoRemotingCore.getIVRemoteMethod(null, remoteResult); //return recorded method
                if (responseMethod == null)
                {
                    return null;
                }

                responseMethod.ResponseTime = DateTime.Now;
                // Measured from just after serialization to after deserialization, truncated to
                // whole ms; 1234.7 ms gives 1234.
                responseMethod.ResponseDelayMs = (int)(DateTime.Now - sendDateTime).TotalMilliseconds;
            }
            catch (Exception e)
            {
                // An exception thrown before responseMethod is assigned is swallowed and null is
                // returned.
                if (responseMethod != null)
                {
                    responseMethod.ExceptionMessage = e.Message;
                }

            }
            return responseMethod;
        }

        /// <summary>
        /// Same as call method, but return method Result as a object
        /// </summary>
        public Object CallMethodResult(VRemoteMethod method, String methodName, Object default_value = null)
        {
            // After a transport error e is the request itself, so this returns the request's
            // Result (null unless the caller set it), not default_value.
            VRemoteMethod e = CallMethod(method, methodName);
            if (e == null)
            {
                return default_value;
            }
            return e.Result;
        }
    }
}
