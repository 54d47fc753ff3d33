using System;

namespace WelmeLio.Core.IO.FileSystem.Constant
{
	/// <summary>
	/// State and pending-operation bits of a file record.
	/// </summary>
	[Flags]
	public enum StateFlags
	{
		SyncMark		= 0x0001,
		NeedsRefresh	= 0x0002,
		RefreshPending	= 0x0004,
		DeletePending	= 0x0008,
		RenamePending	= 0x0010,
		MovePending		= 0x0040,
		CopyPending		= 0x0080
	}
}
