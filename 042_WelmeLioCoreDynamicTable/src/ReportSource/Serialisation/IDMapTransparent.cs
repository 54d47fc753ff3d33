using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource.Serialisation
{
	#region Transparent Implementation

	/// <summary>
	/// Provides a transparent ID map, returning the same ID which was proivided.
	/// </summary>
	internal class IDMapTransparent : IIDMap
	{
		public IDMapTransparent()
		{ }

		#region IIDMap Members

		public uint MapColumnID(uint uintColID)
		{
			return uintColID;
		}

		public ulong MapRowID(ulong ulongRowID)
		{
			return ulongRowID;
		}

		public ulong MapCellID(ulong ulongCellID)
		{
			return ulongCellID;
		}

		#endregion
	}

	#endregion
}
