using System;
using System.Web;

namespace ZalviTo.DalsanoRemoting
{
    /// <summary>
    /// SERVER part : listen on server side (Page_Load at remote server) server.ListenMethodCalling();
    /// received method is executed by MethodOnServer and sent back to DalsanoRemotingClient
    /// </summary>
    public class DalsanoRemotingServer
    {
        private NLIPCollection allow_ip;
        private NLIPCollection denied_ip;
        private HttpRequest http_request;
        private HttpResponse http_respone;
        private Boolean auto_cancel_request;
        private String url;

        /// <summary>
        /// Throws when either request or response is null; ListenMethodCalling writes its reply
        /// into the response.
        /// </summary>
        public DalsanoRemotingServer(HttpRequest httpRequest, HttpResponse httpResponse, Boolean autoCancelRequest = true)
        {
            allow_ip = new NLIPCollection();
            denied_ip = new NLIPCollection();

            this.url = NLWeb.GetNowUrl(httpRequest);
            http_request = httpRequest;
            http_respone = httpResponse;
            auto_cancel_request = autoCancelRequest;

            if (http_request == null)
            {
                NLExcepts.CreateAndThrow(null, "DalsanoRemotingServer required HttpRequest!");
            }
            if (http_respone == null)
            {
                NLExcepts.CreateAndThrow(null, "DalsanoRemotingServer required HttpResponse!");
            }
        }

        /// <summary>
        /// listen, if there is a method for calling and execute on the remote server
        /// DalsanoRemotingServer server = new DalsanoRemotingServer(Request, Response);
        /// server.ListenMethodCalling(); // return false if there is no method for call or execution of method was failed!
        /// </summary>
        /// <param name="pageContent"></param>
        /// <returns></returns>
        public Boolean ListenMethodCalling(String pageContent = null)
        {
            VRemoteMethod method = null;
            Boolean remoteSuccess = false;
            VRemoteMethod receivedMethod = null;
            try
            {
                // pageContent, when given, is used instead of the request body.
                receivedMethod = DalsanoRemotingCore.getIVRemoteMethod(http_request, pageContent);
                if (receivedMethod == null)
                {
                    // Throwing routes a failed read to the catch, which finds no method and
                    // returns false without writing a response.
                    NLExcepts.CreateAndThrow(null, "ListenMethodCalling#165: call_method is null (deserialization failed)");
                }

                // The returned object is what gets sent back; the base MethodOnServer returns
                // null, which ends in false with no response written.
                method = receivedMethod.MethodOnServer(receivedMethod.Method);
               
                remoteSuccess = true;

            }
            catch (Exception e)
            {
                // If MethodOnServer threw, the received method is echoed back with
                // ExceptionMessage so the client sees the error.
                if (method == null)
                {
                    method = receivedMethod;
                }
                if (method != null)
                {
                    method.ExceptionMessage = e.Message;
                }
                remoteSuccess = false;
            }

            if (method == null)
            {
                return false;
            }

            // Input-only parameters (CallType Default) are removed so the reply carries only
            // return-value parameters.
            method.OptimizeReturnPars();

            // send back modified method 
            String result = DalsanoRemotingCore.setIVRemoteMethod(method);
            // Clearing discards anything the page already buffered, so the body holds only the
            // encoded method the client decodes.
            http_respone.ClearContent();
            http_respone.Write(result);
            if (auto_cancel_request)
            {
                // Response.End stops page processing; with autoCancelRequest false the caller must
                // prevent further output being appended.
                http_respone.End();
            }
            // false can still mean a response was sent, carrying ExceptionMessage.
            return remoteSuccess;
        }
    }
}
