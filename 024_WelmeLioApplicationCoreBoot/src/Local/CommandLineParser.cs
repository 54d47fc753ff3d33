/*
 * Reads text one character at a time through a small state machine and yields key/value pairs. An
 * empty key marks a plain entry; a non-empty key is an upper-cased option name with its value. The
 * current state is a delegate swapped among the open, option-name, value and quoted-value
 * handlers, and a handler returns true when the text gathered so far should be emitted.
 * ProcessText resets the shared buffer, name and count when enumeration starts. One instance can
 * therefore parse many strings in turn, but not two enumerations at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace WelmeLio.ApplicationCore.Boot.Local
	{ 
	public class CommandLineParser
		{
		private delegate Boolean ProcessCharDelegate ( Char cProcess );

		private Boolean								_allowSpace;
		private Int32								_optionCount;
		private ProcessCharDelegate					_charProcDelegate;
		private readonly StringBuilder				_sbBuffer = new StringBuilder();
		private String								_optionName = String.Empty;

		public CommandLineParser ()
			{
			// Empty
			}

		public Boolean AllowSpace
			{
			get
				{
				return _allowSpace;
				}
			set
				{
				_allowSpace = value;
				}
			}

		public Int32 OptionCount 
			{
			get
				{
				return _optionCount;
				}
			}

		public IEnumerable<KeyValuePair<String,String>> ProcessString ( String sourceText )
			{
			if ( String.IsNullOrEmpty( sourceText ) == true )
				{
				yield break;
				}

			using ( StringReader stringReader = new StringReader( sourceText ) )
				{
				foreach ( KeyValuePair<String,String> pair in ProcessText( stringReader ) )
					{
					yield return pair;
					}
				}
			}

		public IEnumerable<KeyValuePair<String,String>> ProcessText ( TextReader textReader )
			{
			Int32
				intCount = 0;
			Char
				cChar;

			InitState();
			cChar = ( Char ) textReader.Read();
			// Read returns -1 at the end of the text. Cast to Char that becomes 0xFFFF, which as
			// Int16 is -1 again, so the loop stops there.
			while ( ( Int16 ) cChar != -1 )
				{
				if ( _charProcDelegate.Invoke( cChar ) == true )
					{
					if ( String.IsNullOrEmpty( _optionName ) == false || _sbBuffer.Length > 0 )
						{
						yield return new KeyValuePair<String,String>( _optionName, GetBuffer() );
						// Counts every pair yielded, entries as well as options, and only since
						// the last InitState.
						_optionCount ++;
						}
					ResetState();
					}
				intCount ++;
				cChar = ( Char ) textReader.Read();
				}

			// Text left at the end is flushed; a name still being read becomes an option with an
			// empty value, as does a name ended by ":" with no value after it.
			if ( _sbBuffer.Length > 0 || String.IsNullOrEmpty( _optionName ) == false )
				{
				if ( _charProcDelegate == ProcessOption )
					{
					yield return new KeyValuePair<String,String>( GetBuffer(), String.Empty );
					}
				else
					{
					yield return new KeyValuePair<String,String>( _optionName, GetBuffer() );
					}
				_optionCount ++;
				}
			}

		private Boolean ProcessOpen ( Char cProcess )
			{
			if ( ( 
					_allowSpace == false ) && 
					( Char.IsWhiteSpace( cProcess ) == true
				))
				{
				// Without AllowSpace, whitespace is never stored; returning true flushes any
				// gathered text as an entry.
				return true;
				}
			switch ( cProcess )
				{
				case '"':
					_charProcDelegate = ProcessDoubleQuoteValue;
					break;
				case '/':
					// A '/' inside a plain entry such as a path is kept as part of the entry.
					if ( HaveBuffer() == true )
						{
						_sbBuffer.Append( cProcess );
						break;
						}
					_charProcDelegate = ProcessOption;
					// If a name is still pending, returning true makes the caller yield it before
					// the new name is read.
					if ( String.IsNullOrEmpty( _optionName ) == false )
						{
						return true;
						}
					break;
				default:
					_sbBuffer.Append( cProcess );
					break;
				}
			return false;
			}

		private Boolean ProcessOption ( Char cProcess ) 
			{
			// Whitespace ends a name even when AllowSpace is set.
			if ( Char.IsWhiteSpace( cProcess ) == true )
				{
				_optionName = GetBuffer();
				_charProcDelegate = ProcessValue;
				return false;
				}
			// Trace of "/out:file.txt": '/' switches to ProcessOption and "out" is buffered as
			// OUT. ':' moves OUT into the name and switches to ProcessValue. The rest fills the
			// buffer, and the end-of-text flush yields (OUT, file.txt).
			if ( cProcess == ':' )
				{
				_optionName = GetBuffer();
				_charProcDelegate = ProcessValue;
				}
			else
				{
				_sbBuffer.Append( Char.ToUpper( cProcess ) );
				}
			return false;
			}

		private Boolean ProcessValue ( Char cProcess )
			{
			if ( ( 
					_allowSpace == false ) && 
					( Char.IsWhiteSpace( cProcess ) == true
				))
				{
				// A value ended by whitespace is emitted and parsing returns to ProcessOpen.
				// Whitespace before any value text is skipped.
				if ( HaveBuffer() == true )
					{
					_charProcDelegate = ProcessOpen;
					return true;
					}
				return false;
				}
			switch ( cProcess )
				{
				case '"':
					_charProcDelegate = ProcessDoubleQuoteValue;
					break;
				case '/':
					if ( HaveBuffer() == true )
						{
						_sbBuffer.Append( cProcess );
						}
					else
						{
						_charProcDelegate = ProcessOption;
						return true;
						}
					break;
				default:
					_sbBuffer.Append( cProcess );
					break;
				}
			return false;
			}

		private Boolean ProcessDoubleQuoteValue ( Char cProcess )
			{
			// The closing quote emits the gathered text with the current name, so /n:"a b" yields
			// (N, a b).
			if ( cProcess == '"' )
				{
				_charProcDelegate = ProcessOpen;
				return true;
				}
			_sbBuffer.Append( cProcess );
			return false;
			}

		private void InitState ()
			{
			_optionCount = 0;
			_charProcDelegate = ProcessOpen;
			_sbBuffer.Length = 0;
			_optionName = String.Empty;
			}

		private void ResetState ()
			{
			_sbBuffer.Length = 0;
			_optionName = String.Empty;
			}

		private Boolean HaveBuffer()
			{
			return _sbBuffer.Length > 0;
			}

		private String GetBuffer()
			{
			String
				strReturn;

			strReturn = _sbBuffer.ToString();
			_sbBuffer.Length = 0;
			return strReturn;
			}
		}
	}
