/*
 * Turns an identifier-style string into a spaced phrase. Underscores become spaces, and a space is
 * put before an uppercase letter that follows a lowercase one, so "SignedBadComputerID" becomes
 * "Signed Bad Computer ID".
 */
using System;
using System.Text;

namespace WelmeLio.ApplicationCore.Boot.Product.Extensions
	{
	public static class StringExtensions 
		{
			public static string LicenseSpace ( this string strInput ) 
				{
				if ( String.IsNullOrEmpty( strInput ) ) 
					{
					return String.Empty;
					}
			StringBuilder sbRet = new StringBuilder( strInput.Length );
			char cChar;
			bool bPriorSpace = true;

			for ( int intIndex = 0; intIndex < strInput.Length; intIndex++ ) 
				{
				cChar = strInput[ intIndex ];

				if ( cChar == '_' ) 
					{
					sbRet.Append( ' ' );
					bPriorSpace = true;
					}
				else
					{
					if ( Char.IsUpper( cChar ) ) 
						{
						if ( bPriorSpace == false ) 
							{
							sbRet.Append( ' ' );
							}
						bPriorSpace = true;
						}
					else
						{
						// A digit or other non-letter counts like a space, so "v2Beta" gets no
						// space before B.
						bPriorSpace = !Char.IsLetter( cChar );
						}
					sbRet.Append( cChar );
					}
				}
			return sbRet.ToString();
			}
		}
	}
