/*
 * Kinds of license, from None at 0 to Professional at 4.
 */
namespace WelmeLio.ApplicationCore.Common.Licensing.Record
{
    public enum LicenseType
    {
        None = 0,
        Free = 1,
        Evaluation = 2,
        Personal = 3,
        Professional = 4
    }
}
