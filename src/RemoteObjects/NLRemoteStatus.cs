using System;

namespace ZalviTo.RemoteObjects
{
    [Serializable]
    public struct NLRemoteStatus
    {
        public NLRemoteResult Result;
        public string ErrorMessage;

        public NLRemoteStatus(string err)
            : this()
        {
            Result = NLRemoteResult.Error;
            ErrorMessage = err;
            // A null or empty message means success: Result becomes OK and ErrorMessage is empty.
            if (string.IsNullOrEmpty(err))
            {
                ErrorMessage = string.Empty;
                Result = NLRemoteResult.OK;
            }
        }
        public NLRemoteStatus(NLRemoteResult result)
            : this()
        {
            this.Result = result;
            ErrorMessage = string.Empty;
        }

        public string GetErrorText
        {
            get
            {
                if (Result == NLRemoteResult.OK) return string.Empty;
                // An Error with no message still yields non-empty text, so the result can be shown
                // directly.
                if (Result == NLRemoteResult.Error && ErrorMessage == string.Empty) return "Unknown error !";
                return ErrorMessage;
            }
        }

        internal static NLRemoteStatus createOK()
        {
            return new NLRemoteStatus(NLRemoteResult.OK);
        }
        internal static NLRemoteStatus createQUESTION()
        {
            return new NLRemoteStatus(NLRemoteResult.QuestionRewrite);
        }
    }
}
