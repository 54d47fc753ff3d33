/*
 * Results of checking a signed execution token, numbered 0 to 4.
 */
namespace WelmeLio.ApplicationCore.Common.Licensing
{
    public enum ExecutionTokenStatus
    {
        Unsigned = 0,
        BadSignature = 1,
        SignedInvalid = 2,
        SignedBadComputerID = 3,
        SignedValid = 4
    }
}
