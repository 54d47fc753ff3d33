/*
 * None is zero, the value of an unset LicenseType.
 */
namespace WelmeLio.ApplicationCore.Common.Product.Version
{
    public enum LicenseType
    {
        None = 0,
        Free,
        Evaluation,
        Personal,
        Professional
    }// enum
}// namespace
