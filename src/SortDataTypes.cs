/*
 * Sort kinds Autodetect, String, Decimal and DateTime, numbered 0 to 3.
 */
namespace ZalviTo
{
    using System;
    using System.Windows.Forms;

    public enum SortDataTypes
    {
        Autodetect,
        String,
        Decimal,
        DateTime
    }
}
