/*
 * Declares COM interfaces, each bound by its IID and called through IUnknown, that let managed
 * code drive a preview handler: it is first initialized from a file path or a stream, then given a
 * host window and rectangle before DoPreview draws it, and Unload releases the content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces
{
	/// <summary>
	/// File initialization interface.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("b7d14566-0509-4cce-a71f-0a554233bd9b")]
	interface IInitializeWithFile
	{
		void Initialize(
			[MarshalAs(UnmanagedType.LPWStr)] string pszFilePath,
			uint grfMode);
	}

	/// <summary>
	/// Stream initialization interface.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f")]
	interface IInitializeWithStream
	{
		void Initialize(
			[MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IStream pstream,
			uint grfMode);
	}

	/// <summary>
	/// Preview handler interface that all Preview Handlers should support.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("8895b1c6-b41f-4c1c-a562-0d564250836f")]
	interface IPreviewHandler
	{
		/// <summary>
		/// Declaration order must match the native vtable slot order, so reordering these methods
		/// would call the wrong native functions.
		/// </summary>
		void SetWindow(IntPtr hwnd, [In] ref Rectangle rect);
		void SetRect([In] ref Rectangle rect);
		void DoPreview();
		void Unload();
		void SetFocus();
		void QueryFocus(out IntPtr phwnd);

		/// <summary>
		/// PreserveSig hands back the native result code as a value instead of turning failure
		/// codes into exceptions.
		/// </summary>
		[PreserveSig]
		uint TranslateAccelerator([In] ref Message pmsg);
	}
}
