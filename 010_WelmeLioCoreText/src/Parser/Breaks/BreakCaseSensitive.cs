using System;
using WelmeLio.Core.Text.TokenParser.Tokens;

namespace WelmeLio.Core.Text.Parser.Breaks
{
	/// <summary>
	/// This class holds a case sensitive search breaking point.
	/// </summary>
	/// <remarks>
	/// Created: 09/02/2012.	Last Edit: 09/02/2012.
	/// </remarks>
	public class BreakCaseSensitive : Break
	{
		#region Variables
		/// <summary>
		/// A streaming matcher: _nPos counts how many token characters have matched so far.
		/// </summary>
		private char[] _acToken;
		private int _nPos;
		#endregion

		#region Props, Methods, etc.
		/// <summary>
		/// Initializes a new instance of the <see cref="BreakCaseSensitive"/> class.
		/// </summary>
		/// <param name="nID">The ID passed to the matched item.</param>
		/// <param name="acToken">The token to be matched.</param>
		/// <remarks>
		/// Created: 09/02/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public BreakCaseSensitive(int nID, string acToken) : base(nID)
		{
			_acToken = acToken.ToCharArray();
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
			// An empty token throws here, because index 0 does not exist.
			if (_acToken[_nPos] == cProcess)
			{
				_nPos += 1;
				if (_nPos >= (_acToken.Length))
				{// We've found our break.
					// The position resets after a match, so matches never overlap.
					_nPos = 0;
					return true;
				}
			}
			else
			{
				// On a mismatch the longest token prefix ending at this character is kept, so
				// overlapping partial matches are not lost; token "aab" is found in "aaab".
				if (_nPos > 0)
				{
					int nFallback = StringToken<int>.Fallback(_acToken, _nPos, cProcess);
					if (nFallback > 0)
					{
						_nPos = nFallback;
						if (_nPos >= (_acToken.Length))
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
				return _acToken.Length;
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
			return new string(_acToken);
		}
		#endregion
	}
}
