/*
 * Keeps the most recent caught error in one static field shared by every derived class. EXC_Clear
 * resets it at the start of an operation, and EXC_Save sets it on failure and also records it in
 * NLExcepts; callers read it afterwards or rethrow it.
 */
using System;

namespace ZalviTo
{
    public class ZalvitoExceptions
    {
        public static Exception LastException;

        public static void AutoThrowLastException(string myComment = null)
        {
            if (LastException == null)
                return;
            // Without a comment the stored exception is rethrown as is; with one it becomes the
            // inner exception.
            if (string.IsNullOrEmpty(myComment))
                throw LastException;
            else
                throw new Exception(myComment, LastException);
        }

        public static string LastExceptionMessage
        {
            get
            {
                if (LastException == null)
                    return string.Empty;
                return NLExcepts.GetExceptionString(LastException);
            }
        }

        [Obsolete]
        public static string ExceptionMessage
        {
            get
            {
                if (LastException == null)
                    return string.Empty;
                return LastException.Message;
            }
        }

        internal static void EXC_Clear()
        {
            LastException = null;
        }

        internal static void EXC_Save(Exception ex)
        {
            LastException = ex;
            NLExcepts.AddInternalException("EXC_Save#246", null, ex);
        }
    }
}
