/*
 * Read-only view of one column's definition: its position, name, schema and CLR types, size and
 * numeric dimensions, identity settings, constraint flags and default value. It extends
 * IComparable, so fields can be ordered.
 */
using System;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Schema.Interfaces
{
    public interface IField:IComparable
    {
        int Ordinal { get; }
        string Name { get; }
        FieldType FieldType { get; }
        Type DataType { get; }
        int? Size { get; }
        int? NumericPrecision { get; }
        int? NumericScale { get; }
        bool Identity { get; }
        int? IdentitySeed { get; }
        int? IdentityStep { get; }
        bool AllowNull { get; }
        bool ReadOnly { get; }
        bool Unique { get; }
        bool Key { get; }
        bool Auto { get; }
        object DefaultValue { get; }
        bool IsAuto { get; }
        bool IsIdentifier { get; }
    }
}
