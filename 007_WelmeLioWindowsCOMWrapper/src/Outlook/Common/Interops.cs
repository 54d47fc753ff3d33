/*
 * Declares Outlook's automation interfaces for managed calls made through IDispatch: Application
 * yields a NameSpace, and its default folders, folder tree and accounts lead on to MAPIFolder,
 * Folders, Items and Account. No DispId is given, so the runtime looks up each member by its name.
 * Names must therefore match Outlook's exactly, while member order does not matter. Members typed
 * object come back as raw IDispatch, and the caller must cast them to the matching interface here.
 */
using System;
using System.Runtime.InteropServices;
using WelmeLio.Windows.COMWrapper.Outlook.Constant;

namespace WelmeLio.Windows.COMWrapper.Outlook.Common
{
    [ComImport]
    [Guid("00063001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Application
    {
        NameSpace GetNamespace([MarshalAs(UnmanagedType.BStr)] string type);

        /// <summary>
        /// The kind of item created follows itemType, so the result stays an untyped IDispatch
        /// object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem(OlItemType itemType);
    }

    [ComImport]
    [Guid("00063002-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface NameSpace
    {
        Folders Folders { get; }

        Accounts Accounts { get; }

        MAPIFolder GetDefaultFolder(OlDefaultFolders folderType);

        MAPIFolder PickFolder();

        /// <summary>
        /// The parameters are typed object so that the caller can pass Type.Missing to leave any of
        /// them unset.
        /// </summary>
        void Logon(object profile, object password, object showDialog, object newSession);
    }

    [ComImport]
    [Guid("000630C4-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Account
    {
        string DisplayName { get; }

        string SmtpAddress { get; }
    }

    [ComImport]
    [Guid("000630C5-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Accounts
    {
        int Count { get; }

        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item(object index);
    }

    [ComImport]
    [Guid("00063006-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface MAPIFolder
    {
        string Name { get; }

        string FullFolderPath { get; }

        Items Items { get; }

        Folders Folders { get; }
    }

    [ComImport]
    [Guid("0006302F-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Folders
    {
        int Count { get; }

        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item(object index);

        /// <summary>
        /// GetFirst resets the collection's cursor and GetNext moves it on, so keep one reference
        /// and call GetFirst on it before any GetNext.
        /// </summary>
        object GetFirst();

        object GetNext();
    }

    [ComImport]
    [Guid("00063041-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Items
    {
        int Count { get; }

        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item(object index);

        object GetFirst();

        object GetNext();

        /// <summary>
        /// Returns a filtered collection, which the caller casts to Items.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Restrict([MarshalAs(UnmanagedType.BStr)] string filter);
    }
}
