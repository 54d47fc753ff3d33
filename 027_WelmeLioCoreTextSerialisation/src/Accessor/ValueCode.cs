/*
 * Two enums classify a type for serialisation: ValueFlags holds traits that can be combined, and
 * ValueCode picks a single kind, which AcessorHelper switches on to choose container types.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Accessor
{
    [Flags]
    public enum ValueFlags
    {
        /// <summary>
        /// Each member is a separate bit, so Class | Generic gives 0x0022.
        /// </summary>
        Primitive = 0x0001,
        Class = 0x0002,
        Struct = 0x0004,
        Interface = 0x0008,
        ValueType = 0x0010, 
        Generic = 0x0020, 
        Nullable = 0x0040, 
        Anonymous = 0x0080, 
        Assign = 0x0100,
        Copy = 0x0200,
        Iterate = 0x0400,
        EnumFlags = 0x0800,
    }

    public enum ValueCode
    {
        /// <summary>
        /// Values run from 0 to 27, so default(ValueCode) is String.
        /// </summary>
        String = 0,
        Char = 1,
        Int8 = 2,
        UInt8 = 3,
        Int16 = 4,
        UInt16 = 5,
        Int32 = 6,
        UInt32 = 7,
        Int64 = 8,
        UInt64 = 9,
        Single = 10,
        Double = 11,
        Decimal = 12,
        TimeSpan = 13,
        DateTime = 14,
        DateTimeOffset = 15,
        Boolean = 16,
        Guid = 17,
        Enum = 18,
        ByteArray = 19,
        Array = 20,
        List = 21,
        Dictionary = 22,
        Container = 23,
        DictionaryString = 24,
        DictionaryNameValue = 25,
        Custom = 26,
        Unknown = 27,
    }
}
