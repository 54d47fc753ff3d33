using System;

namespace WelmeLio.Core.IO.FileSystem.Constant
{
	/// <summary>
	/// Operations a device storage can carry out on its media.
	/// </summary>
	[Flags]
	public enum DeviceCaps
	{
		Add		= 0x01,
		Create	= 0x02,
		Rename	= 0x04,
		Update	= 0x08,
		Delete	= 0x10,
		Move	= 0x20,
		Copy	= 0x40
	}
}
