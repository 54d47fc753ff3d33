/*
 * Macro's
 * Fill In with (project dependant) Macros for OLK
 */

using System;
using System.Collections.Generic;
using WelmeLio.Windows.COMWrapper.Outlook.Constant;

namespace WelmeLio.Windows.COMWrapper.Outlook.Common
{
    /// <summary>
    ///     Helper extension methods for the Outlook wrapper.
    /// </summary>
    public static class OutlookMacro
    {
        /// <summary>
        ///     Creates an instance of the Outlook Application if it doesn't otherwise already exist
        /// </summary>
        public static OutlookApplication Create()
        {
            // Only the ProgID is checked here, so null means not registered, while registration
            // alone does not prove the server will start.
            var t = Shared.ComHelpers.GetTypeFromProgID("Outlook.Application");
            return t == null ? null : new OutlookApplication();
        }

        /// <summary>
        ///     Returns True or False depending on whether or not the Outlook COM library is found on the
        ///     system
        /// </summary>
        public static bool IsAvailable()
        {
            // A ProgID that resolves to a COM class counts as installed; a null type means Outlook
            // is not registered.
            var t = Shared.ComHelpers.GetTypeFromProgID("Outlook.Application");
            return t != null && t.IsCOMObject;
        }

        /// <summary>
        ///     Selects an outlook folder
        /// </summary>
        /// <param name="appOutlook"></param>
        /// <returns></returns>
        public static string SelectFolder(this OutlookApplication appOutlook)
        {
            // The namespace is disposed on leaving the block, so the path string is read before
            // that happens.
            using (var fld = appOutlook.GetNameSpace("MAPI"))
            {
                var mfSel = fld.PickFolder();
                if (mfSel != null) return mfSel.FullFolderPath;
            }

            // Reached both on cancel and when no folder comes back, so callers cannot tell the two
            // apart.
            return string.Empty;
        }

        /// <summary>
        ///     Tests the supplied folder name to see whether or not it is a valid folder
        /// </summary>
        /// <param name="appOutlook"></param>
        /// <param name="strPath">the outlook folder path (ex \\mailbox\sub1\sub2)</param>
        /// <returns></returns>
        public static bool FolderIsValidPath(this OutlookApplication appOutlook, string strPath)
        {
            if (string.IsNullOrEmpty(strPath)) return false;
            using (var ns = appOutlook.GetNameSpace("MAPI"))
            {
                var mfsCol = ns.Folders;
                // Leading and trailing backslashes are stripped first, so "\\mailbox\sub1\" splits
                // into "mailbox" and "sub1" with no empty first segment.
                var strFolders = strPath.Trim('\\').Split('\\');
                for (var i = 0; i < strFolders.Length && mfsCol != null; i++)
                {
                    try
                    {
                        // An unknown name makes the indexer throw, and that throw is the only sign
                        // that the path is invalid.
                        mfsCol = mfsCol[strFolders[i]].Folders;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        ///     Reads the outlook folder for  given subfolder
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="strPath">the outlook folder path (ex \\mailbox\sub1\sub2)</param>
        /// <returns>null if invalid Outlook path</returns>
        public static OutlookFolder FolderFromPath(this OutlookNameSpace nameSpace, string strPath)
        {
            OutlookFolder mfRest = null;
            if (!string.IsNullOrEmpty(strPath))
            {
                var mfsCol = nameSpace.Folders;
                var strFolders = strPath.Trim('\\').Split('\\');
                for (var i = 0; i < strFolders.Length && mfsCol != null; i++)
                {
                    try
                    {
                        // Each segment is looked up under the folder found by the one before it,
                        // so the last folder matched is what gets returned.
                        mfRest = mfsCol[strFolders[i]];
                        mfsCol = mfRest.Folders;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            else
            {
                // A null or empty path falls back to the default Inbox instead of null.
                mfRest = nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            }

            return mfRest;
        }

        /// <summary>
        ///     iterator blocked on folders
        /// </summary>
        /// <param name="mfRoot"></param>
        /// <param name="bIncludeRoot"></param>
        /// <returns></returns>
        public static IEnumerable<OutlookFolder> IterateFolderTree
            (this OutlookFolder mfRoot, bool bIncludeRoot)
        {
            var foldersCurrent = mfRoot.Folders;
            var stkFolders = new Stack<OutlookFolderCollection>();

            if (bIncludeRoot)
                yield return mfRoot;

            // The walk is depth first and in pre-order: each folder is yielded before any of its
            // children.
            var mfCurrent = foldersCurrent.GetFirst();

            while (mfCurrent != null)
            {
                yield return mfCurrent;

                if (mfCurrent.Folders.Count > 0)
                {
                    // The parent collection is saved so its GetNext can carry on from the folder
                    // just finished after the subtree is done.
                    stkFolders.Push(foldersCurrent);
                    foldersCurrent = mfCurrent.Folders;
                    mfCurrent = foldersCurrent.GetFirst();
                }
                else
                {
                    mfCurrent = foldersCurrent.GetNext();
                }

                // Unwinds through as many levels as have run out; for example, when the last
                // grandchild ends, both it and its parent may be popped in one pass.
                while (mfCurrent == null && stkFolders.Count > 0)
                {
                    foldersCurrent = stkFolders.Pop();
                    mfCurrent = foldersCurrent.GetNext();
                }
            }
        }

        /// <summary>
        ///     iterator not blocked on subfolders
        /// </summary>
        /// <param name="mfRoot"></param>
        /// <returns></returns>
        public static IEnumerable<OutlookFolder> IterateSubFolders(this OutlookFolder mfRoot)
        {
            var foldersCurrent = mfRoot.Folders;
            var mfCurrent = foldersCurrent.GetFirst();

            while (mfCurrent != null)
            {
                yield return mfCurrent;
                // Only one level is walked; subfolders are yielded but never entered.
                mfCurrent = foldersCurrent.GetNext();
            }
        }

        /// <summary>
        ///     iterates all the mail items for a folder
        /// </summary>
        public static IEnumerable<OutlookMailItem> IterateMailItems(this OutlookFolder mfRoot)
        {
            // Restricting to the IPM.Note class keeps meetings, reports and other non-mail items
            // out, so the casts below meet only mail items.
            const string strFilter = "[MessageClass] = 'IPM.Note'";
            var itemsScan = mfRoot.Items.Restrict(strFilter);

            var mailNext = itemsScan.GetFirst();
            while (mailNext != null)
            {
                yield return mailNext;
                mailNext = itemsScan.GetNext();
            }
        }
    }
}
