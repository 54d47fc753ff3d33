/*
 * Takes a snapshot of a file system entry's name, times, attributes and size when it is built, so
 * later changes on disk do not show in it.
 */
using System;
using System.IO;

namespace DataApp.Shared.Engine.DataLocation.Container.Model
{
    /// <summary>
    /// A file or folder found in a location; Directory is its folder relative to the location.
    /// </summary>
    public class FileRecord
    {
        public FileRecord(FileSystemInfo info, string directory)
        {
            Name = info.Name;
            Directory = directory ?? string.Empty;
            Attributes = info.Attributes;
            CreationTime = info.CreationTime;
            LastAccessTime = info.LastAccessTime;
            LastWriteTime = info.LastWriteTime;
            // Folders have no length here, so their size is 0.
            Size = info is FileInfo fileInfo ? fileInfo.Length : 0;
        }

        public string Name { get; }

        public string Directory { get; }

        public long Size { get; }

        public DateTime CreationTime { get; }

        public DateTime LastAccessTime { get; }

        public DateTime LastWriteTime { get; }

        public FileAttributes Attributes { get; }

        /// <summary>
        /// An entry is a folder when its attributes carry the Directory flag, as read when the
        /// record was made.
        /// </summary>
        public bool IsDirectory() => (Attributes & FileAttributes.Directory) == FileAttributes.Directory;
    }
}
