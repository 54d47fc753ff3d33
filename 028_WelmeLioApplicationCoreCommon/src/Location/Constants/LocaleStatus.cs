/*
 * Locale check results; having no SignedBadComputerID member, SignedValid here is 3.
 */
namespace WelmeLio.ApplicationCore.Common.Location.Constants
{
    public enum LocaleStatus
    {
        Unsigned = 0,
        BadSignature = 1,
        SignedInvalid = 2,
        SignedValid = 3
    }
}
