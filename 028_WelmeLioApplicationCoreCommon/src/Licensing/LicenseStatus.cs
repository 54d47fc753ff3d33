/*
 * License check results; names and values match ExecutionTokenStatus.
 */
namespace WelmeLio.ApplicationCore.Common.Licensing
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
