/*
 * Serializable result codes, from OK to Complete, numbered 0 to 4.
 */
namespace ZalviTo.RemoteObjects
{
    using System;

    [Serializable]
    public enum NLRemoteResult
    {
        OK,
        Error,
        ErrorPermission,
        QuestionRewrite,
        Complete
    }
}
