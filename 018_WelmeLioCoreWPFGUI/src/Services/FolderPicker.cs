/*
 * Shows the Windows folder dialog through COM interop and reports the chosen folder. ShowDialog
 * creates the dialog and starts it at InputPath when that path parses to a shell item. It adds
 * pick-folders and file-system-only options, plus multiselect when asked, applies the title and OK
 * label, and shows the dialog modally over owner. The returned code separates cancel, failure and
 * success; on success the first chosen item's file system path becomes ResultPath.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Core.WPFGUI.Services
{
    /// <summary>
    /// The Windows folder picker (the shell's file open dialog in pick-folders mode).
    /// </summary>
    public class FolderPicker
    {
        /// <summary>
        /// Show returns this code when the user closes without choosing, and ShowDialog reports
        /// that as false, not as an error.
        /// </summary>
        private const int ERROR_CANCELLED = unchecked((int)0x800704C7);
        private const uint FOS_PICKFOLDERS = 0x20;
        private const uint FOS_FORCEFILESYSTEM = 0x40;
        private const uint FOS_ALLOWMULTISELECT = 0x200;
        private const uint SIGDN_FILESYSPATH = 0x80058000;

        public string Title { get; set; }
        public string InputPath { get; set; }
        public bool Multiselect { get; set; }
        public string OkButtonLabel { get; set; }
        public string ResultPath { get; private set; }

        /// <summary>
        /// True when a folder was picked, false when cancelled, null on a failure that is not thrown.
        /// </summary>
        public bool? ShowDialog(IntPtr owner, bool throwOnError)
        {
            var dialog = (IFileOpenDialog)new FileOpenDialog();
            try
            {
                // A path that does not parse leaves the dialog at its own default folder, without
                // error.
                if (!string.IsNullOrEmpty(InputPath) &&
                    SHCreateItemFromParsingName(InputPath, IntPtr.Zero, typeof(IShellItem).GUID, out var folder) == 0)
                {
                    dialog.SetFolder(folder);
                }

                // The current options are read and extended so the dialog's default flags stay
                // set.
                dialog.GetOptions(out var options);
                options |= FOS_PICKFOLDERS | FOS_FORCEFILESYSTEM;
                if (Multiselect)
                    options |= FOS_ALLOWMULTISELECT;
                dialog.SetOptions(options);

                if (Title != null)
                    dialog.SetTitle(Title);
                if (OkButtonLabel != null)
                    dialog.SetOkButtonLabel(OkButtonLabel);

                // Show is declared PreserveSig, so its result comes back as a code; the other
                // interface calls here throw on a failing code whatever throwOnError says.
                int hr = dialog.Show(owner);
                if (hr == ERROR_CANCELLED)
                    return false;
                if (hr != 0)
                {
                    if (throwOnError)
                        Marshal.ThrowExceptionForHR(hr);
                    return null;
                }

                dialog.GetResults(out var items);
                items.GetItemAt(0, out var item);
                item.GetDisplayName(SIGDN_FILESYSPATH, out var path);
                // Set only on success; after a cancel or a failure ResultPath keeps any earlier
                // value.
                ResultPath = path;
                return true;
            }
            finally
            {
                // Runs on every return and exception path.
                Marshal.ReleaseComObject(dialog);
            }
        }

        [DllImport("shell32", CharSet = CharSet.Unicode)]
        private static extern int SHCreateItemFromParsingName(string pszPath, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem ppv);

        [ComImport, Guid("DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7")]
        private class FileOpenDialog
        {
        }

        /// <summary>
        /// Members bind to COM slots by declaration order, so each method, used or not, holds its
        /// place; removing or reordering one would send SetOptions, GetResults and the rest to the
        /// wrong slots.
        /// </summary>
        [ComImport, Guid("d57c7288-d4ad-4768-be02-9d969532d960"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFileOpenDialog
        {
            [PreserveSig] int Show(IntPtr parent);
            void SetFileTypes();
            void SetFileTypeIndex();
            void GetFileTypeIndex();
            void Advise();
            void Unadvise();
            void SetOptions(uint fos);
            void GetOptions(out uint pfos);
            void SetDefaultFolder();
            void SetFolder(IShellItem psi);
            void GetFolder();
            void GetCurrentSelection();
            void SetFileName();
            void GetFileName();
            void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pszTitle);
            void SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string pszText);
            void SetFileNameLabel();
            void GetResult();
            void AddPlace();
            void SetDefaultExtension();
            void Close();
            void SetClientGuid();
            void ClearClientData();
            void SetFilter();
            void GetResults(out IShellItemArray ppenum);
        }

        /// <summary>
        /// Declared only up to GetDisplayName, the last slot called; the order still decides which
        /// slot each call reaches.
        /// </summary>
        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItem
        {
            void BindToHandler();
            void GetParent();
            void GetDisplayName(uint sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
        }

        [ComImport, Guid("B63EA76D-1F85-456F-A19C-48159EFA858B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemArray
        {
            void BindToHandler();
            void GetPropertyStore();
            void GetPropertyDescriptionList();
            void GetAttributes();
            void GetCount(out int pdwNumItems);
            void GetItemAt(int dwIndex, out IShellItem ppsi);
        }
    }
}
