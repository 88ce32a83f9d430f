/*
 * Serializable enumeration with three members, Default, Ref and Out, valued 0 to 2.
 */
namespace ZalviTo.DalsanoRemoting
{
    using System;

    [Serializable]
    public enum TypeByVal
    {
        Default,
        Ref,
        Out
    }
}
