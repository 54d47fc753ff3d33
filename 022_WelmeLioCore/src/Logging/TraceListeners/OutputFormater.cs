using System;
using System.IO;
using System.Text;
using WelmeLio.Core.Logging.Formater;

namespace WelmeLio.Core.Logging.TraceListeners
{
	/// <summary>
	/// Builds trace output line by line, with a timestamp, optional category and indent at the
	/// start of each new line.
	/// </summary>
	public class OutputFormater : IMessageBuffer
	{
		private readonly	StringBuilder	_sbBuffer							= new StringBuilder();
		/// <summary>
		/// Both CR and LF are split points, so a CRLF pair produces an empty piece, which the loop
		/// below skips.
		/// </summary>
		private readonly	char[]			_acCRNL								= new char[2] {'\r', '\n'};

		private				bool			_bLineOpen;
		private				int				_intIndentLevel;
		
		public int IndentLevel
		{
			get { return _intIndentLevel; }
			set { _intIndentLevel = value; }
		}

		public void Write( string strText )
		{
			_ProcessString( strText, string.Empty, false );
		}

		public void Write( string strText, string strCategory )
		{
			_ProcessString( strText, strCategory, false );
		}

		/// <summary>
		/// Write a string we know is a complete line of text. This makes splitting into lines easier
		/// </summary>
		/// <param name="strMessage">The complete line of text to be written.</param>
		public void WriteLine( string strMessage )
		{
			_ProcessString( strMessage, string.Empty, true );
		}

		public void WriteLine( string strMessage, string strCategory )
		{
			_ProcessString( strMessage, strCategory, true );
		}		

		/// <summary>
		/// Reading the buffer also clears it, so each call returns only the text added since the
		/// previous call.
		/// </summary>
		public string GetBuffer()
		{
			string strResult = _sbBuffer.ToString();
			_sbBuffer.Length = 0;

			return strResult;
		}

		public void OutputBuffer( TextWriter twTarget )
		{
			twTarget.Write( _sbBuffer );
			twTarget.Flush();
			_sbBuffer.Length = 0;
		}

		private void _ProcessString( string strMessage, string strCategory, bool bCloseLine )
		{
			// This will include any EOLN in the string.
			string[] astrLines = null;
			string strLine;

			int i;
			
			// Track when a line is 'opened' so far, we:
			//	1. Stamp each new line.
			// 2. Include any category

			bool
				bLineOpened	= false;

			// 1. Split the string into lines, based on embedded CRLFs
			// 2. Process the lines, based on count
			//		2a. Line Count == 1 and not CloseLine - Add the line to the buffer, don't close it
			//		2b. Line Count == 1 and CloseLine - Add the line to the buffer, close it
			//		2c. Line Count > 1 - Add the lines to the buffer, close every line except last, which is closed only on CloseLine

			astrLines = strMessage.Split( _acCRNL );

			// All messages get split into lines, even if they're just the original line
			for ( i = 0; i < astrLines.Length; i++ )
			{
				// Ignore any blank lines - this copes with the trailing lines because they'll just be blank
				strLine = astrLines[ i ];
				// Skipping empty pieces means blank lines inside a message are dropped, not
				// reproduced; a break still closes an open line.
				if ( strLine.Length <= 0 )
				{
					if ( i < astrLines.Length - 1 )
					{
						_LineClose();
					}
					continue;
				}

				// Open the line, which triggers the stamp - is this the first line we've written?
				if ( _LineOpen( !bLineOpened, strCategory ) )
				{
					bLineOpened = true;
				}

				_sbBuffer.Append( strLine );

				// Close the line unless it is our last one and CloseLine hasn't been passed.
				if ( ( ( i < astrLines.Length - 1 ) | bCloseLine ) )
				{
					_LineClose();
				}
			}
		}

		/// <summary>
		/// Does nothing while a line is open, so text from repeated Write calls joins onto one line
		/// with a single stamp.
		/// </summary>
		private bool _LineOpen( bool bStamp, string strCategory )
		{
			bool bResult = false;

			// Only 'open' the line if it's currently closed
			if ( !_bLineOpen )
			{
				// Make sure that we don't get adjacent lines (only output EOLN if there is something in the output buffer)
				if ( _sbBuffer.Length > 0 )
				{
					_sbBuffer.AppendLine();
				}

				// Add the stamp to the beginning of the line
				if ( bStamp )
				{
					// With the timestamp, we indent one level less as the timestamp counts for one
					_Output_Stamp( strCategory );
					_Output_Indent( false );

					bResult = true;
				}
				else
				{
					// No timestamp we need to account for
					_Output_Indent( true );
				}

				_bLineOpen = true;
			}

			return bResult;
		}

		private void _LineClose()
		{
			if ( _bLineOpen )
			{
				_bLineOpen = false;
			}
		}

		private void _Output_Stamp( string strCategory )
		{
			_sbBuffer.AppendFormat( "{0:HH:mm:ss.fff}", DateTime.Now );

			// Avoid generating an empty category
			if ( !string.IsNullOrEmpty( strCategory ) )
			{
				_sbBuffer.Append( "\t[" );
				_sbBuffer.Append( strCategory );
				_sbBuffer.Append( "]" );
			}
		}

		/// <summary>
		/// Overhang lines get one tab more, lining up with text that follows a stamp; at level 0
		/// that is 2 tabs against 1.
		/// </summary>
		private void _Output_Indent( bool bOverhang )
		{
			if ( bOverhang )
			{
				_sbBuffer.Append( '\t', _intIndentLevel + 2 );
			}
			else
			{
				_sbBuffer.Append( '\t', _intIndentLevel + 1 );
			}
		}
	}
}
