/*
 * Abstract base for storage devices. Each subclass reports its storage kind, answers capability
 * queries, and supplies the physical refresh, create, rename, update, delete, move and copy
 * operations on file and directory records. OnPhysicalAdd is the only member with a body, an empty
 * one, so subclasses need not override it.
 */
using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.Interface;
using WelmeLio.Core.IO.FileSystem.Structure;

namespace WelmeLio.Core.IO.FileSystem.DeviceStorage
{
	public abstract class DeviceBase : IDeviceStorage
	{
		#region IDeviceStorage

		public abstract Storage StorageType { get; }
		public abstract bool DeviceTestCaps(DeviceCaps dcTest);

		public abstract void OnPhysicalRefresh(DirectoryRecord dirRefresh);
		public virtual void OnPhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd) { }
		public abstract void OnPhysicalCreateDirectory(DirectoryRecord dirParent, string strName);
		public abstract void OnPhysicalRename(FileRecord fileRename, string strNewName);
		public abstract void OnPhysicalUpdate(FileRecord fileUpdate);
		public abstract void OnPhysicalDelete(FileRecord fileDelete);
		public abstract void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, string strNewName);
		public abstract void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName);

		#endregion
	}
}
