/*
 * Collects library errors in a lazily created static list and offers helpers to format, log,
 * create and throw exceptions. AddInternalException wraps each error with a coded message and a
 * timestamp; EXC_Save and ZalvitoException feed it, and GetInternalExceptions returns a snapshot.
 * ThrowSystemException decides whether failures inside PublishExcept and GetExceptionString are
 * rethrown or swallowed.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

namespace ZalviTo
{
    public static class NLExcepts
    {
        public static bool ThrowSystemException = false;

        /// <summary>
        /// This stays null until the first add or clear.
        /// </summary>
        static List<Exception> internalExceptions;

        static NLExcepts()
        {

        }

        /// <summary>
        /// Builds a message such as "Zalvito::EXC_Save#246 EXC=[text]", with MSG only for a
        /// non-empty message. It keeps ex as the inner exception and stores the local time as text
        /// in HelpLink.
        /// </summary>
        internal static void AddInternalException(string code, string message, Exception ex)
        {
            if (internalExceptions == null)
                internalExceptions = new List<Exception>();
            var sb = new StringBuilder();
            sb.AppendFormat("Zalvito::{0}", code);
            if (!string.IsNullOrEmpty(message))
                sb.AppendFormat(" MSG=[{0}]", message);
            if (ex != null)
                sb.AppendFormat(" EXC=[{0}]", ex.Message);
            var nex = new Exception(sb.ToString(), ex);
            nex.HelpLink = DateTime.Now.ToString();
            internalExceptions.Add(nex);
        }

        public static void ClearInternalExceptions()
        {
            if (internalExceptions == null)
                internalExceptions = new List<Exception>();

            internalExceptions.Clear();
        }

        public static Exception[] GetInternalExceptions()
        {
            if (internalExceptions == null)
                return new Exception[0];

            // Returns a copy, so later adds or clears leave the caller's array unchanged.
            return internalExceptions.ToArray();
        }

        /// <summary>
        /// Never returns. Empty class or code become "[none]". The error is recorded under
        /// "class:code", then a new Exception wrapping ex is thrown.
        /// </summary>
        internal static void ZalvitoException(string classThrow, string code, string except, Exception ex = null)
        {
            if (string.IsNullOrEmpty(classThrow))
                classThrow = "[none]";
            if (string.IsNullOrEmpty(code))
                code = "[none]";

            var sb = new StringBuilder();
            sb.AppendFormat("ZalviTo Exception: {0} -> {1}", classThrow, code);
            if (!string.IsNullOrEmpty(except))
                sb.AppendFormat("-> {0}", except);
            if (ex != null)
                sb.AppendFormat("-> {0}, Details=[{1}]", ex.Message, GetExceptionString(ex));

            //add internal
            AddInternalException(string.Format("{0}:{1}", classThrow, code), except, ex);

            //throw exception
            throw new Exception(sb.ToString(), ex);
        }

        /// <summary>
        /// Publish an exception to the given log
        /// </summary>
        /// <param name="logName">Log name</param>
        /// <param name="ex">Exception message</param>
        public static void PublishExcept(string logName, Exception ex)
        {
            // logName is passed to EventLog.WriteEntry as the event source. A rethrown failure
            // carries e's message and inner exception, not e itself.
            var s = GetExceptionString(ex);
            try
            {
                EventLog.WriteEntry(logName, s);
            }
            catch (Exception e)
            {
                if (ThrowSystemException)
                    throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Extract a string from an exception
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <returns>Exception string</returns>
        public static String GetExceptionString(this Exception ex)
        {
            // Covers ex and only one level of inner exception.
            if (ex == null)
                return "[No exception]";

            String internalMsg = "No details";
            try
            {
                // With no inner exception "No details" is kept.
                if (ex.InnerException != null)
                    internalMsg = string.Format("{0}, {1}, {2}", ex.InnerException.Message, ex.InnerException.Source, ex.InnerException.StackTrace);
            }
            catch (Exception e)
            {
                if (ThrowSystemException)
                    throw new Exception(e.Message, e.InnerException);
            }

            return string.Format("Exception: {0}, {1}, {2}. Internal exception: {3}", ex.Message, ex.Source, ex.StackTrace, internalMsg);
        }

        /// <summary>
        /// Create an exception with inner exception
        /// </summary>
        /// <param name="innerException">The exception from catch block</param>
        /// <param name="text">Exception text</param>
        /// <param name="args">Format parameters</param>
        /// <returns></returns>
        public static Exception CreateNewException(Exception innerException, string text, params object[] args)
        {
            // Formats only when args are given, so "id {0}" with 5 gives "id 5". A bad format such
            // as "{1}" with one argument, or a null args array, replaces the text with the error
            // message.
            if (string.IsNullOrEmpty(text))
                text = "[no text]";

            try
            {
                if (args.Length > 0)
                    text = string.Format(text, args);
            }
            catch (Exception ex)
            {
                text = "!ZALVITO: Bad [text] format: " + ex.Message;
            }
            return new Exception(text, innerException);
        }

        public static void CreateAndThrow(Exception innerException, string text, params object[] args)
        {
            var ex = CreateNewException(innerException, text, args);
            throw ex;
        }
    }
}
