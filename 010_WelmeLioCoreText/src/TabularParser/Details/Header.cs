/*
 * Describes one column by display name and zero-based ordinal, built by HeaderCollection through
 * the internal constructor with the collection as owner.
 */
namespace WelmeLio.Core.Text.TabularParser.Details
{
	public class Header
	{
		#region Constructors

		/// <summary>Default constructor.</summary>
		internal Header(HeaderCollection ccOwner, string strName, int intOrdinal)
		{
			_ccOwner = ccOwner;
			_strName = strName;
			_intOrdinal = intOrdinal;
		}

		#endregion

		#region public properties

		public string Name { get { return _strName; } }
		public int Ordinal { get { return _intOrdinal; } }

		#endregion

		#region Private fields

		private HeaderCollection _ccOwner;
		private readonly string _strName;
		private readonly int _intOrdinal;
		#endregion
	}
}
