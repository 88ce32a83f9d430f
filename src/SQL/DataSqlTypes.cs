/*
 * Serializable list of 22 SQL column type names, from BigInt to Xml, numbered from 0 in
 * declaration order, so inserting a member shifts every later value.
 */
namespace ZalviTo.SQL
{
    using System;

    [Serializable]
    public enum DataSqlTypes
    {
        BigInt,
        Binary,
        Bit,
        Char,
        Date,
        DateTime,
        Decimal,
        Float,
        Image,
        Int,
        Money,
        NChar,
        NVarChar,
        NText,
        Numeric,
        Real,
        SmallInt,
        Text,
        Time,
        TimeStamp,
        TinyInt,
        Xml
    }
}
