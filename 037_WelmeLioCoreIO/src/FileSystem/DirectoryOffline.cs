namespace WelmeLio.Core.IO.FileSystem
{
    using Structure;

    /// <summary>
    /// A factory for DirectoryRecord Structure objects that refer
    /// to offline storage.
    /// </summary>
    public class DirectoryOffline : Device
    {
        /// <summary>
        /// Initializes a new offline storage device.
        /// </summary>
        public DirectoryOffline() : base(null)
        {
        }

        /// <summary>
        /// Offline devices support everything except copying.
        /// </summary>
        /// <param name="dcTest">The <see cref="DeviceCaps"/> type of Caps test to perform.</param>
        /// <returns>Returns true if the device supports the test caps.</returns>
        public override bool DeviceTestCaps(DeviceCaps dcTest)
        {
            // Every flag except Copy is reported, so callers that test for Copy alone skip copying
            // on this device.
            if ((dcTest & (DeviceCaps.Add | DeviceCaps.CreateDir | DeviceCaps.Rename
                | DeviceCaps.Update | DeviceCaps.Delete | DeviceCaps.Move)) != 0)
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Offline Devices have no capability to refresh.  Nothing is ever written
        /// back to the file system.
        /// </summary>
        /// <param name="dirRefresh">The <see cref="DirectoryRecord"/> to refresh.</param>
        protected override void OnPhysicalRefresh(DirectoryRecord dirRefresh)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalCreateDirectory(DirectoryRecord dirParent, string strName)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalRename(FileRecord fileRename, string strNewName)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalUpdate(FileRecord fileUpdate)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, string strNewName)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName)
        {
        }

        /// <summary>
        /// Since we can't write to the offline directory.
        /// </summary>
        protected override void OnPhysicalDelete(FileRecord fileDelete)
        {
        }
    }
}
