/*
 * Byte-backed serializable status codes, from _Unknown to REQ, numbered 0 to 4.
 */
namespace ZalviTo.WebCommunication
{
    using System;

    [Serializable]
    public enum NLWebContentStatus : byte
    {
        _Unknown,
        OK,
        ERR,
        EXCEPTION,
        REQ
    }
}
