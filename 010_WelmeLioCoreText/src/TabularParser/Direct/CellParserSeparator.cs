namespace WelmeLio.Core.Text.TabularParser.Direct
{
	/// <summary>
	/// Adds a private copy of the delimiter set. Later changes to the caller's set do not reach a
	/// running parser.
	/// </summary>
	public abstract class CellParserSeparator : CellParser
	{
		/// <summary>Constructor.</summary>
		protected CellParserSeparator(Details.DelimeterSet tokenSet) : base()
		{
			Tokens = new Details.DelimeterSet(tokenSet);
		}

		// -- Fields -- //

		#region Protected fields

		/// <summary>
		/// The include tokens.
		/// Cloned/copied from delimiter set so that it cannot changed by alt threads.
		/// </summary>
		protected readonly Details.DelimeterSet Tokens;

		#endregion
	}
}
