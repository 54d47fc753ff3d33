/*
 * Outcome codes for a value conversion, stored in a single byte.
 */
namespace WelmeLio.Core.TextTable.Storage.Shared.Constants
{
    public enum ConversionResult : byte
    {
        Success,
        Required,
        BadCast,
        Truncation
    }
}
