using WelmeLio.Windows.COMWrapper.Outlook.Common;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// Thin wrapper over a folder collection; every accessor goes through Binder and returns each
    /// result wrapped as OutlookFolder.
    /// </summary>
    public class OutlookFolderCollection : ComObject
    {
        /// <summary>
        /// The object passed in is handed unchanged to the base class.
        /// </summary>
        public OutlookFolderCollection(object com) : base(com)
        {
        }

        private Folders _folders => (Folders)CObject;

        /// <summary>
        /// Count, indexers and GetFirst/GetNext all dispatch through Binder rather than the typed
        /// _folders view.
        /// </summary>
        public int Count => Binder.Count;

        /// <summary>
        /// Get a folder by index.
        /// </summary>
        public OutlookFolder this[int index] => Wrap<OutlookFolder>(Binder[index]);

        /// <summary>
        /// Get a folder by name.
        /// </summary>
        public OutlookFolder this[string name] => Wrap<OutlookFolder>(Binder[name]);

        /// <summary>
        /// Get the first folder in the collection.
        /// </summary>
        public OutlookFolder GetFirst() => Wrap<OutlookFolder>(Binder.GetFirst());

        /// <summary>
        /// Get the next folder in the collection.
        /// </summary>
        public OutlookFolder GetNext() => Wrap<OutlookFolder>(Binder.GetNext());
    }
}
