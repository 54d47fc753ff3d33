using System;

namespace WelmeLio.Core.Text.Parser.Breaks
{
	/// <summary>
	/// This class handles case insensitive breaks.
	/// </summary>
	/// <remarks>
	/// Created: 09/02/2012.	Last Edit: 09/02/2012.
	/// </remarks>
	public class BreakCaseInsensitive : Break
	{
		#region Variables
		private char[] _acTokenLower;
		private char[] _acTokenUpper;
		private int _nPos;
		#endregion

		#region Props, Methods, etc.
		/// <summary>
		/// Initializes a new instance of the <see cref="BreakCaseInsensitive"/> class.
		/// </summary>
		/// <param name="nID">The ID passed to the matched item.</param>
		/// <param name="acToken">The token to be matched.</param>
		/// <remarks>
		/// Created: 09/02/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public BreakCaseInsensitive(int nID, string acToken) : base(nID)
		{
			// Upper and lower forms are compared position by position, so they must have the same
			// length as the token; a character whose case form has a different length breaks that
			// match.
			_acTokenLower = acToken.ToLower().ToCharArray();
			_acTokenUpper = acToken.ToUpper().ToCharArray();
			_nPos = 0;
		}
		#region Methods
		/// <summary>
		/// Processes the character.
		/// </summary>
		/// <param name="cProcess">The character to process.</param>
		/// <returns>True if this is a break.</returns>
		public override bool ProcessChar (char cProcess)
		{
			// Matching either case form at a position accepts mixed-case input such as "AbC" for
			// token "abc".
			if (_acTokenUpper[_nPos] == cProcess || _acTokenLower[_nPos] == cProcess)
			{
				_nPos += 1;
				if (_nPos >= (_acTokenLower.Length))
				{// We've found our break.
					_nPos = 0;
					return true;
				}
			}
			else
			{
				// As in the case-sensitive matcher, a mismatch only retries the first character,
				// so longer overlaps are missed.
				if (_nPos > 0)
				{
					if (_acTokenUpper[0] == cProcess || _acTokenLower[0] == cProcess)
					{
						_nPos = 1;
						if (_nPos >= (_acTokenLower.Length))
						{// We've found our break.
							_nPos = 0;
							return true;
						}
					}
					else
					{
						_nPos = 0;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Resets this instance.
		/// </summary>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public override void Reset ()
		{
			_nPos = 0;
		}
		#endregion

		#region Variable Properties
		/// <summary>
		/// Gets the size this token consumes when set.
		/// </summary>
		/// <value>The size.</value>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public override int Size
		{
			get
			{
				return _acTokenLower.Length;
			}
		}
		#endregion
		#endregion

		#region Standard Methods
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString ()
		{
			// Shows the lower-case form, not the token as given.
			return new string(_acTokenLower);
		}
		#endregion
	}
}
