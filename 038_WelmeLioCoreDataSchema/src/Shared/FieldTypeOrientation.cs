/*
 * Broad categories into which schema types and CLR types are grouped for comparison and column
 * selection.
 */
namespace WelmeLio.Core.Data.Schema.Shared
{
    public enum FieldTypeOrientation
    {
        Text,
        Integer,
        Numeric,
        DateTime,
        Boolean,
        UniqueIdentifier,
        LargeText,
        Binary,
        Unknown
    };
}
