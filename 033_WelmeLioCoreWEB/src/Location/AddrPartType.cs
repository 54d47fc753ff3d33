using System;

namespace WelmeLio.Core.WEB.Location
{
	/// <summary>
	/// Kind of one piece of an address, as flags so a filter can take several kinds.
	/// </summary>
	[Flags]
	public enum AddrPartType
	{
		None	= 0,
		Schema	= 1,
		Name	= 2,
		At		= 4,
		Domain	= 8,
		All		= Schema | Name | At | Domain
	}
}
