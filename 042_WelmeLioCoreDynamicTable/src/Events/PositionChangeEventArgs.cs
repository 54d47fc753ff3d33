
namespace WelmeLio.Core.DynamicTable.Events
{
	/// <summary>
	/// Defines the arguments to communicate a change of position
	/// </summary>
	public class PositionChangeEventArgs
	{
		private readonly int _intOldIndex;
		private readonly int _intNewIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="PositionChangeEventArgs"/> class.
		/// </summary>
		/// <param name="intOldIndex">The int old index.</param>
		/// <param name="intNewIndex">The i int new index.</param>
		public PositionChangeEventArgs(int intOldIndex, int intNewIndex)
		{
			// Both indexes are fixed at construction and cannot change afterwards.
			_intOldIndex = intOldIndex;
			_intNewIndex = intNewIndex;
		}

		/// <summary>
		/// Gets the old index.
		/// </summary>
		/// <value>The old index.</value>
		public int OldIndex
		{
			get { return _intOldIndex; }
		}

		/// <summary>
		/// Gets the new index.
		/// </summary>
		/// <value>The new index.</value>
		public int NewIndex
		{
			get { return _intNewIndex; }
		}
	}
}
