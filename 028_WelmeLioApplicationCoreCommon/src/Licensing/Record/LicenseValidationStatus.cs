/*
 * Three-state validation result, where Unknown at 0 is the default.
 */
namespace WelmeLio.ApplicationCore.Common.Licensing.Record
{
    public enum LicenseValidationStatus
    {
        Unknown = 0,
        Invalid = 1,
        Valid = 2
    }
}
