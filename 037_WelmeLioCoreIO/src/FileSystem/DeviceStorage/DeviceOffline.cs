/*
 * Reports Storage.Offline and claims rename, create, update, delete, move and copy, but every
 * physical operation has an empty body. These calls never touch disk, and refresh adds no entries.
 */
using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.Structure;

namespace WelmeLio.Core.IO.FileSystem.DeviceStorage
{
	public class DeviceOffline : DeviceBase
	{
		#region Construction

		public DeviceOffline()
			: base() { }

		#endregion

		#region IDeviceStorage

		public override Storage StorageType { get { return Storage.Offline; } }

		/// <summary>
		/// Returns true when any queried flag is one of these six, Delete included.
		/// </summary>
		public override bool DeviceTestCaps(DeviceCaps dcTest) { return (dcTest & (DeviceCaps.Rename | DeviceCaps.Create | DeviceCaps.Update | DeviceCaps.Delete | DeviceCaps.Move | DeviceCaps.Copy)) != 0; }

		public override void OnPhysicalRefresh(DirectoryRecord dirRefresh) { }
		public override void OnPhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd) { }
		public override void OnPhysicalCreateDirectory(DirectoryRecord dirParent, string strName) { }
		public override void OnPhysicalRename(FileRecord fileRename, string strNewName) { }
		public override void OnPhysicalUpdate(FileRecord fileUpdate) { }
		public override void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, string strNewName) { }
		public override void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName) { }
		public override void OnPhysicalDelete(FileRecord fileDelete) { }

		#endregion
	}
}
