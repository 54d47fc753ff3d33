/*
 * Holds Outlook's default-folder codes for GetDefaultFolder; only the inbox, value 6, is listed.
 */
namespace WelmeLio.Windows.COMWrapper.Outlook.Constant
{
    /*
     * Outlook Constants Enumeration
     */
    public enum OlDefaultFolders
    {
        olFolderInbox = 6
    }
}
