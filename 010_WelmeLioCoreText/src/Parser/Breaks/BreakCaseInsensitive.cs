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
				// As in the case-sensitive matcher, the longest token prefix ending at this
				// character is kept, so overlapping partial matches are not lost.
				if (_nPos > 0)
				{
					int nFallback = Fallback(cProcess);
					if (nFallback > 0)
					{
						_nPos = nFallback;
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
		/// Gets the length of the longest token prefix that ends the matched text followed by the character.
		/// </summary>
		/// <param name="cProcess">The character that did not continue the match.</param>
		/// <returns>The new match length, or 0.</returns>
		private int Fallback (char cProcess)
		{
			for (int nLen = _nPos; nLen > 0; nLen--)
			{
				if (_acTokenUpper[nLen - 1] != cProcess && _acTokenLower[nLen - 1] != cProcess)
					continue;
				int nStart = _nPos - nLen + 1;
				bool bMatch = true;
				for (int i = 0; i < nLen - 1; i++)
				{
					if (_acTokenLower[nStart + i] != _acTokenLower[i])
					{
						bMatch = false;
						break;
					}
				}
				if (bMatch)
					return nLen;
			}
			return 0;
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
