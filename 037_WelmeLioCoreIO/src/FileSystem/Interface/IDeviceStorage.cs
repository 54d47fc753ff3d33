using WelmeLio.Core.IO.FileSystem.Structure;
using WelmeLio.Core.IO.FileSystem.Constant;

namespace WelmeLio.Core.IO.FileSystem.Interface
{
	/// <summary>
	/// The storage behind a DirectoryRoot: it applies to the medium each change already made on the
	/// record tree.
	/// </summary>
	public interface IDeviceStorage
	{
		Storage StorageType { get; }
		bool DeviceTestCaps(DeviceCaps dcTest);

		void OnPhysicalRefresh(DirectoryRecord dirRefresh);
		void OnPhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd);
		void OnPhysicalCreateDirectory(DirectoryRecord dirParent, string strName);
		void OnPhysicalRename(FileRecord fileRename, string strNewName);
		void OnPhysicalUpdate(FileRecord fileUpdate);
		void OnPhysicalDelete(FileRecord fileDelete);
		void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, string strNewName);
		void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName);
	}
}
