using WelmeLio.Windows.COMWrapper.Outlook.Constant;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    ///     Outlook NameSpace object.
    /// </summary>
    public class OutlookNameSpace : ComObject
    {
        /// <summary>
        ///     Wraps an existing Outlook NameSpace COM object
        /// </summary>
        public OutlookNameSpace(object com) : base(com)
        {
        }

        /// <summary>
        /// Casts the raw COM object to the interop NameSpace interface; members below go through
        /// the dynamic binder instead.
        /// </summary>
        private Common.NameSpace _namespace => (Common.NameSpace) CObject;

        /// <summary>
        ///     Get the root folders of the namespace.
        /// </summary>
        public OutlookFolderCollection Folders => Wrap<OutlookFolderCollection>(Binder.Folders);

        /// <summary>
        ///     Get the accounts of the namespace.
        /// </summary>
        public OutlookAccountCollection Accounts => Wrap<OutlookAccountCollection>(Binder.Accounts);

        /// <summary>
        ///     Prepare MAPI session before accessing MAPI state and property
        /// </summary>
        public void Logon()
        {
            // Empty profile name and password with both flags false join the session Outlook
            // already has open rather than prompting for a profile.
            Binder.Logon("", "", false, false);
        }

        /// <summary>
        ///     Get the default outlook folder (Inbox, Outbox, etc)
        /// </summary>
        /// <returns>Outlook.mapifolder</returns>
        public OutlookFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            return Wrap<OutlookFolder>(Binder.GetDefaultFolder(folderType));
        }

        /// <summary>
        ///     Displays the Select Folder dialog box and allows the user to select a folder.
        /// </summary>
        /// <returns>Outlook.MAPIFolder</returns>
        public OutlookFolder PickFolder()
        {
            // Returns null when the user cancels the dialog, and the wrapper is built from that
            // null as it stands.
            var objFolder = Binder.PickFolder();
            return Wrap<OutlookFolder>(objFolder);
        }
    }
}
