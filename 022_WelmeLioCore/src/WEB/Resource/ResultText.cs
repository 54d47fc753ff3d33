using System;
using System.Diagnostics;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Markup.HTML;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// ResultText deals with wrapping web page requests into a text page.
	/// </summary>
	public class ResultText : Result
	{
		private Encoding			_encDecode			= null;
		private StringBuilder		_sbBuffer			= null;
		private Decoder				_decDecode			= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ResultText ()
		{}

		/// <summary>
		/// Disposes off resource
		/// </summary>
		protected override void Dispose ( bool bDisposing )
		{
			//Dispose
			if ( bDisposing )
				CloseBuffer ();

			//Call base
			base.Dispose ( bDisposing );
		}

		/// <summary>
		/// Gets the completed web page
		/// </summary>
		public string GetPage ()
		{
			string strReturn = string.Empty;

			//Return
			if ( _sbBuffer != null )
			{
				strReturn = _sbBuffer.ToString ();
				// GetPage hands over the text only once; a second call returns an empty string.
				_sbBuffer.Length = 0;
				_sbBuffer = null;
			}

			return ( strReturn );
		}

		/// <summary>
		/// Produces a result encoding object and pulls an encoding length
		/// from the page reuslt if it indentifies one.
		/// </summary>
		/// <param name="abSource">Buffer of data</param>
		/// <param name="intLength">Process encoding skip</param>
		/// <returns>Encoding to use</returns>
		public static Encoding GetBufferEncoding(byte[] abSource, out int intLength)
		{
			Encoding				encReturn					= null;
			Encoding[]				aEncodeTypes				= 
				new Encoding[] {Encoding.UTF8, Encoding.Unicode, Encoding.BigEndianUnicode, Encoding.UTF32};

			//Default
			intLength = 0;

			//Loop
			foreach ( Encoding encType in aEncodeTypes )
			{
				// Preambles are checked in order; UTF-16 LE (FF FE) is tested before UTF-32 LE (FF
				// FE 00 00), so UTF-32 LE input matches as UTF-16.
				byte[]			abPreable			= encType.GetPreamble ();
				bool			bMatch				= ( abPreable.Length > 0 );

				//Only if more than one byte ( UTF8 often only one byte )
				for ( int i = 0; bMatch && i < abPreable.Length; i++ )
					bMatch = ( abPreable[i] == abSource[i] );

				//Check match
				if ( bMatch )
				{
					//Set details
					encReturn = encType;
					intLength = abPreable.Length;
					break;
				}
			}

			//Check not null
			if ( encReturn == null )
				encReturn = Encoding.UTF8;

			return(encReturn);
		}

		/// <summary>
		/// Appends download data to output
		/// </summary>
		internal override void AppendData ( byte[] abReadBuffer, int nRead )
		{
			int		intStartPoint		= 0;

			//Create page if requried
			if ( _sbBuffer == null )
			{
				_sbBuffer = new StringBuilder ();
				// The encoding is detected from the first block only, and the preamble is skipped
				// only in that block; for example, a UTF-8 BOM gives a start of 3, so 3 of the
				// 1024 bytes are skipped.
				_encDecode = GetBufferEncoding ( abReadBuffer, out intStartPoint );
				_decDecode = _encDecode.GetDecoder ();
			}

			//Append data
			char[]	acChars		= new char[_encDecode.GetMaxCharCount ( nRead - intStartPoint )];
			int		intChars	= _decDecode.GetChars ( abReadBuffer, intStartPoint, nRead - intStartPoint, acChars, 0 );
			_sbBuffer.Append ( acChars, 0, intChars );
		}

		/// <summary>
		/// Download has completed successfullty
		/// </summary>
		internal override void DownloadComplete ()
		{
			//Do some processing
			if ( _sbBuffer != null )
				ProcessResult ();
		}

		/// <summary>
		/// Download has completed with error
		/// </summary>
		internal override void DownloadErrored ()
		{
			CloseBuffer ();
		}

		/// <summary>
		/// Can be overriden so that derived objects can immediately reset content to HTML
		/// </summary>
		protected virtual void ProcessResult ()
		{
			//Does nothing - let derived objects implement
		}

		/// <summary>
		/// Closes and cleans the buffer
		/// </summary>
		private void CloseBuffer ()
		{
			if ( _sbBuffer != null )
			{
				_sbBuffer.Length = 0;
				_sbBuffer = null;
			}
		}
	}
}
