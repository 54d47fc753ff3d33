/*
 * Unsigned is zero, so an unset status reads as Unsigned.
 */
namespace WelmeLio.ApplicationCore.Common.Product
{
    public enum LicenseStatus
    {
        Unsigned = 0,
        BadSignature,
        SignedInvalid,
        SignedBadComputerID,
        SignedValid
    }// enum
}// namespace
