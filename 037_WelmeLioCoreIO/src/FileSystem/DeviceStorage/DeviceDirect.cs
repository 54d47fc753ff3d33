/*
 * Works on the local file system through System.IO, mapping each record to a path by its FullName.
 * Refresh reads a directory's files and subdirectories into new records. The other operations act
 * on disk, building destination paths from the parent or target record's FullName plus one
 * separator and a name.
 */
using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.Structure;
using System;
using System.IO;

namespace WelmeLio.Core.IO.FileSystem.DeviceStorage
{
	public class DeviceDirect : DeviceBase
	{
		#region Construction

		public DeviceDirect()
			: base() { }

		#endregion

		#region IDeviceStorage

		public override Storage StorageType { get { return Storage.Online; } }

		/// <summary>
		/// Returns true when any queried flag is Rename, Create, Update, Move or Copy; a query for
		/// Delete alone returns false.
		/// </summary>
		public override bool DeviceTestCaps(DeviceCaps dcTest) { return (dcTest & (DeviceCaps.Rename | DeviceCaps.Create | DeviceCaps.Update | DeviceCaps.Move | DeviceCaps.Copy)) != 0; }

		public override void OnPhysicalRefresh(DirectoryRecord dirRefresh)
		{
			string path = dirRefresh.FullName;
			// A missing directory adds nothing and raises nothing. Files are added before
			// subdirectories, and records already present are not removed here.
			if (Directory.Exists(path))
			{
				DirectoryInfo dirInfo = new DirectoryInfo(path);
				foreach (FileInfo fileInfo in dirInfo.GetFiles()) { dirRefresh.Files._Add(ConvertFile(fileInfo)); }
				foreach (DirectoryInfo dirInfoChild in dirInfo.GetDirectories()) { dirRefresh.Files._Add(ConvertDirectory(dirInfoChild)); }
			}
		}
		public override void OnPhysicalCreateDirectory(DirectoryRecord dirParent, string strName)
		{
			string newPath = dirParent.FullName;
			char dirSep = Path.DirectorySeparatorChar;
			Directory.CreateDirectory(newPath + dirSep + strName);
		}
		public override void OnPhysicalRename(FileRecord fileRename, string strNewName)
		{
			// Both branches append the new name to the parent's path, so the entry stays in the
			// same parent.
			if (fileRename.IsDirectory())
			{
				string strOld = fileRename.FullName;
				string strNew = fileRename.Parent.FullName;
				char dirSep = Path.DirectorySeparatorChar;
				Directory.Move(strOld, strNew + dirSep + strNewName);
			}
			else
			{
				string strOld = fileRename.FullName;
				string strNew = fileRename.Parent.FullName;
				char dirSep = Path.DirectorySeparatorChar;
				System.IO.File.Move(strOld, strNew + dirSep + strNewName);
			}
		}
		public override void OnPhysicalUpdate(FileRecord fileUpdate)
		{
			if (fileUpdate.IsDirectory())
			{
				DirectoryInfo dirInfo = new DirectoryInfo(fileUpdate.FullName);
				dirInfo.Attributes = fileUpdate.Attributes;
				dirInfo.LastAccessTime = fileUpdate.LastAccessTime;
				dirInfo.CreationTime = fileUpdate.CreationTime;
				dirInfo.LastWriteTime = fileUpdate.LastWriteTime;
			}
			else
			{
				FileInfo fileInfo = new FileInfo(fileUpdate.FullName);
				// ReadOnly is cleared before the timestamps are written, and the full attribute
				// set is written last. The time writes therefore happen while the file is not
				// read-only.
				fileInfo.Attributes = fileUpdate.Attributes & ~FileAttributes.ReadOnly;
				fileInfo.LastAccessTime = fileUpdate.LastAccessTime;
				fileInfo.CreationTime = fileUpdate.CreationTime;
				fileInfo.LastWriteTime = fileUpdate.LastWriteTime;
				fileInfo.Attributes = fileUpdate.Attributes;
			}
		}
		public override void OnPhysicalDelete(FileRecord fileDelete)
		{
			if (fileDelete.IsDirectory())
			{
				Directory.Delete(fileDelete.FullName, true);
			}
			else
			{
				System.IO.File.Delete(fileDelete.FullName);
			}
		}
		public override void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, string strNewName)
		{
			string strSource = fileMove.FullName;
			// An empty new name keeps the current name. The case-insensitive comparison skips the
			// call when source and destination are the same path, including when they differ only
			// in letter case.
			string strDestination = string.IsNullOrEmpty(strNewName) ? dirDest.FullName + Path.DirectorySeparatorChar + fileMove.Name : dirDest.FullName + Path.DirectorySeparatorChar + strNewName;
			if (string.Compare(strSource, strDestination, StringComparison.OrdinalIgnoreCase) != 0)
			{
				if (fileMove.IsDirectory())
				{
					Directory.Move(strSource, strDestination);
				}
				else
				{
					System.IO.File.Move(strSource, strDestination);
				}
			}
		}
		public override void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName)
		{
			string strSource = fileCopy.FullName;
			string strDestination = string.IsNullOrEmpty(strNewName) ? dirDest.FullName + Path.DirectorySeparatorChar + fileCopy.Name : dirDest.FullName + Path.DirectorySeparatorChar + strNewName;
			if (string.Compare(strSource, strDestination, StringComparison.OrdinalIgnoreCase) != 0)
			{
				if (fileCopy.IsDirectory())
				{
					DirectoryCopy(strSource, strDestination, true);
				}
				else
				{
					// File.Copy without overwrite throws IOException if the destination file
					// exists.
					System.IO.File.Copy(strSource, strDestination);
				}
			}
		}

		#endregion

		#region Privete

		FileRecord ConvertFile(FileInfo fsiConvert)
		{
			return new FileRecord
			{
				Name = fsiConvert.Name,
				Size = fsiConvert.Length,
				Attributes = fsiConvert.Attributes,
				LastAccessTime = fsiConvert.LastAccessTime,
				CreationTime = fsiConvert.CreationTime,
				LastWriteTime = fsiConvert.LastWriteTime
			};
		}
		/// <summary>
		/// Directory records get size 0; only file records carry a length.
		/// </summary>
		DirectoryRecord ConvertDirectory(DirectoryInfo fsiConvert)
		{
			return new DirectoryRecord
			{
				Name = fsiConvert.Name,
				Size = 0,
				Attributes = fsiConvert.Attributes,
				LastAccessTime = fsiConvert.LastAccessTime,
				CreationTime = fsiConvert.CreationTime,
				LastWriteTime = fsiConvert.LastWriteTime
			};
		}
		/// <summary>
		/// Creates the destination if missing and copies each file without overwrite, so an
		/// existing target file ends the copy with an exception. It then recurses into
		/// subdirectories when copySubDirs is true. A missing source throws
		/// DirectoryNotFoundException.
		/// </summary>
		void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			// Get information about the source directory
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);

			// Check if the source directory exists
			if (!dir.Exists)
				throw new DirectoryNotFoundException(
					"Source directory does not exist or could not be found: "
						+ sourceDirName);

			// Create the destination directory if it does not exist
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			// Get the files in the source directory and copy to the destination directory
			foreach (FileInfo file in dir.GetFiles())
			{
				string temppath = Path.Combine(destDirName, file.Name);
				file.CopyTo(temppath, false);
			}

			// If copying subdirectories, copy them and their contents to new location
			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dir.GetDirectories())
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, temppath, copySubDirs);
				}
			}
		}

		#endregion
	}
}
