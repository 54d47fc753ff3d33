/*
 * Exposes an Outlook folder's name, full path, items and subfolders, reading each one through
 * Binder.
 */
using WelmeLio.Windows.COMWrapper.Outlook.Common;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    public class OutlookFolder : ComObject
    {
        public OutlookFolder(object com) : base(com) { }

        MAPIFolder _wb => (MAPIFolder)CObject;

        public string Name
        {
            get { return Binder.Name; }
        }
        public string FullFolderPath
        {
            get { return Binder.FullFolderPath; }
        }

        /// <summary>
        /// Items and Folders call Wrap on every read rather than caching the result, so keep the
        /// returned collection if it is used repeatedly.
        /// </summary>
        public OutlookItemCollection Items
        {
            get
            {
                return Wrap<OutlookItemCollection>(Binder.Items);
            }
        }

        public OutlookFolderCollection Folders
        {
            get
            {
                return Wrap<OutlookFolderCollection>(Binder.Folders);
            }
        }
    }
}
