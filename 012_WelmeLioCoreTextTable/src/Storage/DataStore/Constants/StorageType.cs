/*
 * Storage kinds a column can hold; the explicit numbers fix each kind's value, for example Integer
 * is 6.
 */
using System;

namespace WelmeLio.Core.TextTable.Storage.Shared.Constants
{
    public enum StorageType
    {
        Text = 0,
        Binary = 1,
        Date = 2,
        Time = 3,
        DateTime = 4,
        DateTimeOffset = 5,
        Integer = 6,
        Float = 7,
        Decimal = 8,
        Boolean = 9,
        TimeStamp = 10,
        UniqueIdentifier = 11
    }
}
