/*
 * Holds a fixed download marker string and the named states of the update process.
 */
namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant
{
    internal static class UpdateConstants
    {
        public const string DOWNLOAD_END_MARKER = "#VALMEMEX:EM#";
    }

    /// <summary>
    /// Unknown is the first member and therefore the enum's default value.
    /// </summary>
    public enum UpdateState
    {
        Unknown,
        OnlineError,
        VersionChecking,
        VersionUpToDate,
        VersionAvailable,
        InstallDownloading,
        InstallDownloaded,
        SetupStarted,
    }
}
