/*
 * Classifies a license's signature check result, from unsigned up to signed and valid.
 */
namespace WelmeLio.ApplicationCore.Boot.Product
{
    public enum LicenseStatus
    {
        Unsigned = 0,
        BadSignature = 1,
        SignedInvalid = 2,
        SignedBadComputerID = 3,
        SignedValid = 4
    }
}
