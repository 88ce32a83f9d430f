/*
 * Carries the outcome of a send: a numeric code, a message and an exception. The two-argument
 * constructor sets Message to an empty string rather than leaving it null.
 */
using System;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Zpráva o výsledku odeslání
    ///</summary>
    [Serializable]
    public class SendMsg
    {
        public string Message;
        public int Code;
        public Exception Exc;

        public SendMsg(int code, string message, Exception ex)
        {
            this.Message = message;
            this.Exc = ex;
            this.Code = code;
        }

        public SendMsg(int code, Exception ex)
        {
            this.Message = string.Empty;
            this.Exc = ex;
            this.Code = code;
        }
    }
}
