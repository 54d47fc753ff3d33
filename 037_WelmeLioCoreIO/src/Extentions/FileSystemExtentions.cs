/*
 * Copies file data in large sequential chunks, opens shared-access streams, empties a folder, and
 * picks a free name inside a FileRecordCollection. Every FastCopy overload runs the same loop. It
 * presizes the destination to the source length, then reads up to LARGE_BUFFER_SIZE bytes at a
 * time and writes exactly the count read, stopping when a read returns zero. The overloads differ
 * only in which streams they open and dispose themselves and which stay open for the caller.
 */
using WelmeLio.Core.IO.FileSystem.Structure;
using System;
using System.IO;
using System.Text;
using Security = System.Security.Cryptography;

namespace WelmeLio.Core.IO.Extentions
{
	public static class FileSystemExtentions
	{
		/// <summary>
		/// 262144 = 256 × 1024 bytes; used both as the FileStream buffer size and as the copy chunk
		/// size.
		/// </summary>
		public const int LARGE_BUFFER_SIZE = 262144;

		/// <summary>
		/// The base name is returned as-is when it is free. Otherwise a counter starting at 2,
		/// zero-padded to two digits, goes before the extension: "report.txt" becomes "report
		/// (02).txt", then "report (03).txt", until Contains finds no match.
		/// </summary>
		public static string GetNextAvailableName(this FileRecordCollection strSource, string strBaseName)
		{
			string strNewName;
			string strPre = Path.GetFileNameWithoutExtension(strBaseName);
			string strPost = Path.GetExtension(strBaseName);
			int intAppend = 1;

			strNewName = strPre + strPost;
			while (strSource.Contains(strNewName))
			{
				intAppend++;
				strNewName = string.Format("{0} ({1:00}){2}", strPre, intAppend, strPost);
			}
			return strNewName;
		}

		/// <summary>
		/// Files are deleted first, then each subdirectory is emptied recursively before its own
		/// Delete runs. A failure on a single entry is swallowed and that entry is left behind. A
		/// failed enumeration, such as a missing folder, ends the pass silently.
		/// </summary>
		public static void ClearFolder(string folderName)
		{
			DirectoryInfo dir = new DirectoryInfo(folderName);

			try
			{
				foreach (FileInfo fi in dir.GetFiles())
				{
					try
					{
						fi.Delete();
					}
					catch (Exception)
					{
					}
				}

				foreach (DirectoryInfo di in dir.GetDirectories())
				{
					ClearFolder(di.FullName);
					try
					{
						di.Delete();
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Opens or creates the file for reading with a 1-byte buffer while other handles may still
		/// read and write it. The file stays open until the caller disposes the returned stream.
		/// </summary>
		public static FileStream CreateFileLock(string destination)
		{
			return new FileStream(destination, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite, bufferSize: 1, FileOptions.WriteThrough);
		}

		public static FileStream OpenCopySourceStream(string destination)
		{
			int length = LARGE_BUFFER_SIZE;
			// Shares only read access, so other handles cannot open the file for writing while
			// this stream is open.
			return new FileStream(destination, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read, length, FileOptions.SequentialScan);
		}

		public static void FastCopy(string source, string destination)
		{
			int length = LARGE_BUFFER_SIZE;
			byte[] buffer = new byte[length];
			using (var fsRead = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read, length, FileOptions.SequentialScan))
			using (var binRead = new BinaryReader(fsRead))
			using (var fsWrite = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.Read, length, FileOptions.SequentialScan))
			{
				// Setting the length first sizes the destination once; position stays at 0, so the
				// loop then fills that space from the start.
				fsWrite.SetLength(fsRead.Length);
				using (var binWrite = new BinaryWriter(fsWrite))
				{
					int read = binRead.Read(buffer, 0, length);
					while (read > 0)
					{
						binWrite.Write(buffer, 0, read);
						read = binRead.Read(buffer, 0, length);
					}
				}
			}
		}

		public static void FastCopy(FileStream fsRead, string destination)
		{
			int length = LARGE_BUFFER_SIZE;
			byte[] buffer = new byte[length];
			// leaveOpen is true, so the caller's stream survives this call. Reading starts at its
			// current position, not at 0.
			using (var binRead = new BinaryReader(fsRead, Encoding.Default, true))
			using (var fsWrite = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.Read, length, FileOptions.SequentialScan))
			{
				fsWrite.SetLength(fsRead.Length);
				using (var binWrite = new BinaryWriter(fsWrite))
				{
					int read = binRead.Read(buffer, 0, length);
					while (read > 0)
					{
						binWrite.Write(buffer, 0, read);
						read = binRead.Read(buffer, 0, length);
					}
				}
			}
		}

		public static void FastCopy(string source, FileStream fsWrite)
		{
			int length = LARGE_BUFFER_SIZE;
			byte[] buffer = new byte[length];
			using (var fsRead = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read, length, FileOptions.SequentialScan))
			using (var binRead = new BinaryReader(fsRead))
			{
				// Rewinding and resizing the caller's stream makes the copy replace its whole
				// previous content, even if that content was longer.
				fsWrite.Position = 0;
				fsWrite.SetLength(fsRead.Length);
				using (var binWrite = new BinaryWriter(fsWrite, Encoding.Default, true))
				{
					int read = binRead.Read(buffer, 0, length);
					while (read > 0)
					{
						binWrite.Write(buffer, 0, read);
						read = binRead.Read(buffer, 0, length);
					}
				}
			}
		}
		/// <summary>
		/// The BinaryReader here has no leaveOpen, so fsRead is closed when the method returns;
		/// fsWrite stays open for the caller.
		/// </summary>
		public static void FastCopy(FileStream fsRead, FileStream fsWrite)
		{
			int length = LARGE_BUFFER_SIZE;
			byte[] buffer = new byte[length];
			using (var binRead = new BinaryReader(fsRead))
			{
				fsWrite.Position = 0;
				fsWrite.SetLength(fsRead.Length);
				using (var binWrite = new BinaryWriter(fsWrite, Encoding.Default, true))
				{
					int read = binRead.Read(buffer, 0, length);
					while (read > 0)
					{
						binWrite.Write(buffer, 0, read);
						read = binRead.Read(buffer, 0, length);
					}
				}
			}
		}
	}
}
