using System;
using System.IO;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture
{
    /// <summary>
    /// Factory methods for edit capture objects.
    /// </summary>
    public static class CaptureFactory
    {
        #region Properties


        /// <summary>
        /// Disk capture is used only when a root was accepted by the setter.
        /// </summary>
        public static bool HaveCapturePath
        {
            get { return !string.IsNullOrEmpty(_capturePathRoot); }
        }
        public static string CapturePathRoot
        {
            get
            {
                return _capturePathRoot;
            }
            set
            {
                // The path is cleared first, so a rejected or failed value leaves no root, and
                // edits are captured in memory.
                _capturePathRoot = string.Empty;
                if (HaveEnoughFreeSpace(value))
                {
                    if (!Directory.Exists(value))
                    {
                        Directory.CreateDirectory(value);
                    }
                    // Checked again after creation, so the root is set only if the folder actually
                    // exists.
                    if (Directory.Exists(value))
                    {
                        _capturePathRoot = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets an edit id.
        /// </summary>
        /// <returns>The id.</returns>
        /// <remarks>This method is synchronised.</remarks>
        internal static ulong NextEditID()
        {
            // Keeps ids unique across threads. The post-increment returns the value before the
            // increment, so the first id is 0.
            lock(typeof(FileConstants))
            {
                return _editID++;
            }
        }
        #endregion

        /// <summary>
        /// Create an edit capture.
        /// </summary>
        /// <param name="monitor">The source of edits.</param>
        /// <returns>Either a disk edit capture object or a memory edit capture object.</returns>
        /// <remarks>If capture root path is set then the disk version of the
        /// capture is created else the memory version.  The root path is only
        /// accepted when over 0.5 Gb or more than 0.05 percent of the disk is free.</remarks>
        internal static IEditCaptureInt CreateCapture(Table monitor)
        {
            if (HaveCapturePath)
            {
                return new EditCaptureDisk(monitor);
            }
            return new EditCaptureMemory(monitor);
        }
        #region Private Static Methods

        /// <summary>
        /// Accepts the path if more than 512 MiB is free, or if free space is more than 0.05
        /// percent of the drive. For example, 1 GB free on a 1 TB drive is about 0.1 percent, so
        /// the path is accepted.
        /// </summary>
        private static bool HaveEnoughFreeSpace(string tempPath)
        {
            if (string.IsNullOrEmpty(tempPath))
            {
                return false;
            }
            try
            {
                DriveInfo pDriveInfo = new DriveInfo(Path.GetPathRoot(tempPath));
                if (pDriveInfo.AvailableFreeSpace > (512 * 1024 * 1024))
                {
                    return true;
                }
                decimal dcPercentAvailable = 0;
                // A total size of 0 leaves the percentage at 0, which avoids dividing by zero and
                // rejects the path.
                if (pDriveInfo.TotalSize > 0)
                {
                    dcPercentAvailable = pDriveInfo.AvailableFreeSpace / (decimal)pDriveInfo.TotalSize * 100m;
                }
                return dcPercentAvailable > 0.05m;
            }
            catch (Exception)
            {
                // ignored
            }
            // An invalid path or an unreadable drive ends up here and is treated as not having
            // enough space.
            return false;
        }

        #endregion
        #region Private Static Attributes
        private static ulong _editID = 0;
        private static string _capturePathRoot = string.Empty;
        #endregion


    }
}
