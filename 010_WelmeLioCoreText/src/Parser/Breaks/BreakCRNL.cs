using WelmeLio.Core.Text.Serialisation.Extensions;
using System.Xml.Serialization;

namespace WelmeLio.Core.Text.Parser.Breaks
{
	/// <summary>
	/// This class manages carriage return and new line breaks, may include CRLF or LFCR depending on the characters found.
	/// </summary>
	/// <remarks>
	/// Created: 09/02/2012.	Last Edit: 05/03/2012.
	/// </remarks>
	public class BreakCRNL : Break
	{
		#region Props, Methods, etc.
		#region Parameters
		/// <summary>
		/// Holds the previous line-end character, or '\0' after any other character.
		/// </summary>
		private char _cLastCRNL;
		private bool _bAlt;
		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="BreakCRNL"/> class.
		/// </summary>
		/// <param name="nID">The ID sent to the break class for identification.</param>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public BreakCRNL(int nID) : base(nID)
		{
		}

		#region Class Methods
		/// <summary>
		/// Processes the character.
		/// </summary>
		/// <param name="cProcess">The character to process.</param>
		/// <returns>True if this is a break.</returns>
		public override bool ProcessChar (char cProcess)
		{
			// A pair of different line-end characters counts as one break: "\r\n" breaks on '\r'
			// only, while "\r\r" breaks twice.
			bool bIsBreak = false;
			if (cProcess == '\r' || cProcess == '\n')
			{
				if (_cLastCRNL == '\0')
				{
					bIsBreak = true;
					_bAlt = false;
				}
				else
				{
					// After a mixed pair is absorbed, the next line-end character always starts a
					// new break, so "\r\n\r" gives two breaks.
					if (_cLastCRNL == cProcess || _bAlt)
					{
						bIsBreak = true;
						_bAlt = false;
					}
					else
					{
						_bAlt = true;
					}
				}
				_cLastCRNL = cProcess;
			}
			else
			{
				_cLastCRNL = '\0';
			}
			return bIsBreak;
		}
		/// <summary>
		/// Resets this instance.
		/// </summary>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public override void Reset ()
		{
		}

		/// <summary>
		/// Determines whether the specified string is a Cr, Nl, CrNl, or LrCr etc.
		/// </summary>
		/// <param name="strCheck">The string to check.</param>
		/// <returns>True if the string is a carriage return etc.</returns>
		/// <remarks>
		/// Created: 01/03/2012.	Last Edit: 05/03/2012.
		/// </remarks>
		public static bool IsCRNL (string strCheck)
		{// Validate a CRNL match.
			return strCheck == "\r" ||
				strCheck == "\n" ||
				strCheck == "\r\n" ||
				strCheck == "\n\r";
		}
		#endregion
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
			// A break covers only its first character, even when a mixed pair follows.
			get{return 1;}
		}
		#endregion
	}
}
