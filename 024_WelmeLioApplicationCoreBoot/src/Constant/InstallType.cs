/*
 * Install modes; Unknown is first and so is the enum's default value.
 */
namespace WelmeLio.ApplicationCore.Boot.Constant
{
    public enum InstallType
    {
        Unknown,
        System,
        User,
        Managed,
        Portable,
    }
}
