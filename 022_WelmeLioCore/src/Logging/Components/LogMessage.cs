/*
 * Collects the text of one log entry, along with its type, source, category and extra-info flags.
 * The Write, WriteFormat and WriteLine overloads append to a single StringBuilder using its
 * standard formatting. The internal OutputTo methods copy that text into a caller's builder,
 * either as written or re-indented with tabs line by line. Clear empties the source, category and
 * text so the object can be filled again, but keeps the type and extra-info flags.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Logging.Components
{
	public class LogMessage
	{

		#region Private Members

        /// <summary>
        /// The type can be changed after construction only through the internal SetType, because
        /// the Type property has no setter.
        /// </summary>
        private MessageType				_messageType;
		private string					_strSource			= string.Empty;
		private string					_strCategory		= string.Empty;
		/// <summary>
		/// Constructors that take no AdditionalInfo leave this field at the enum's default value.
		/// </summary>
		private AdditionalInfo			_aiExtraInfo;
		/// <summary>
		/// The same builder lives for the whole life of the message; Clear truncates it rather than
		/// replacing it.
		/// </summary>
		private readonly	StringBuilder	_sbBuffer			= new StringBuilder();
		
		#endregion
		

		#region Constructors
		
		public LogMessage( MessageType messageType )
		{
            _messageType = messageType;
		}
		
		public LogMessage( string strSource, MessageType messageType )
		{
			_strSource = strSource;
            _messageType = messageType;
		}
		
		public LogMessage( string strSource, string strCategory, MessageType messageType )
		{
			_strSource = strSource;
			_strCategory = strCategory;
            _messageType = messageType;
		}

		public LogMessage( AdditionalInfo aiExtraInfo, MessageType messageType )
		{
			_aiExtraInfo = aiExtraInfo;
            _messageType = messageType;
		}

		public LogMessage( string strSource, AdditionalInfo aiExtraInfo, MessageType messageType )
		{
			_strSource = strSource;
			_aiExtraInfo = aiExtraInfo;
            _messageType = messageType;
		}

		public LogMessage( string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType messageType )
		{
			_strSource = strSource;
			_strCategory = strCategory;
			_aiExtraInfo = aiExtraInfo;
            _messageType = messageType;
		}
		#endregion
		

		#region Properties

        public MessageType Type
        {
            get { return _messageType; }
        }
		
		public string Source
		{
			get { return _strSource; }
			set { _strSource = value; }
		}
		

		public string Category
		{
			get { return _strCategory; }
			set { _strCategory = value; }
		}

		public AdditionalInfo ExtraInfo
		{
			get { return _aiExtraInfo; }
			set { _aiExtraInfo = value; }
		}

		/// <summary>
		/// Counts only the characters in the text buffer; source and category are not included.
		/// </summary>
		public int MessageLength
		{
			get { return _sbBuffer.Length; }
		}
		
		#endregion
		

		#region Public Methods

		public void Write( bool value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( byte value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( char value )
		{
			_sbBuffer.Append( value );

		}

		public void Write( decimal value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( double value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( char[] value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( short value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( int value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( long value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( object value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( sbyte value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( float value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( string value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( ushort value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( uint value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( ulong value )
		{
			_sbBuffer.Append( value );
		}

		public void Write( char value, int repeatCount )
		{
			// Negative counts are clamped to zero, so Write('-', -3) appends nothing instead of
			// making StringBuilder throw ArgumentOutOfRangeException.
			_sbBuffer.Append( value, Math.Max( repeatCount, 0 ) );
		}

		public void Write( string value, int startIndex, int count )
		{
			// StringBuilder throws if startIndex plus count runs past the end of value.
			_sbBuffer.Append( value, startIndex, count );
		}

		public void Write( char[] value, int startIndex, int charCount )
		{
			_sbBuffer.Append( value, startIndex, charCount );
		}

		public void WriteFormat( string format, object arg0 )
		{
			_sbBuffer.AppendFormat( format, arg0 );
		}

		public void WriteFormat( string format, params object[] args )
		{
			_sbBuffer.AppendFormat( format, args );
		}

		public void WriteFormat( IFormatProvider provider, string format, params object[] args )
		{
			_sbBuffer.AppendFormat( provider, format, args );
		}

		public void WriteFormat( string format, object arg0, object arg1 )
		{
			_sbBuffer.AppendFormat( format, arg0, arg1 );
		}

		public void WriteFormat( string format, object arg0, object arg1, object arg2 )
		{
			_sbBuffer.AppendFormat( format, arg0, arg1, arg2 );
		}

		public void WriteLine()
		{
			_sbBuffer.AppendLine();
		}

		public void WriteLine( string value )
		{
			_sbBuffer.AppendLine( value );
		}

		/// <summary>
		/// Used to put a break between sections; on an empty buffer nothing is written, so a
		/// message never begins with a line break.
		/// </summary>
		public void WriteSeparatorLine()
		{
			// We don't need a blank line if there is nothing in our buffer
			if ( _sbBuffer.Length <= 0 )
				return;

			WriteLine();
		}

		/// <summary>
		/// Whole days are folded into the hours, so 1 day and 2 hours prints as "26:..."; the
		/// milliseconds always take three digits.
		/// </summary>
		public void Write( TimeSpan tsValue )
		{
			// The cast makes Days * 24 long arithmetic; 1 day, 2 h, 3 min, 4.005 s gives
			// "26:03:04.005".
			_sbBuffer.AppendFormat( "{0:00}:{1:00}:{2:00}.{3:000}", (long)tsValue.Days * 24 + tsValue.Hours, tsValue.Minutes, tsValue.Seconds, tsValue.Milliseconds );
		}

		#endregion
		

		#region Internal Methods

		/// <summary>
		/// Replaces the type given at construction.
		/// </summary>
		internal void SetType( MessageType mtFilter )
		{
            _messageType = mtFilter;
		}

		/// <summary>
		/// Copies the text unchanged, with its own line endings and no indent.
		/// </summary>
		internal void OutputTo( StringBuilder sbTarget )
		{
			sbTarget.Append( _sbBuffer );
		}

		/// <summary>
		/// Any run of CR and LF characters becomes a single break, and the break is written only
		/// once another visible character follows. Blank lines and trailing breaks are therefore
		/// dropped. Example: "a\r\n\r\nb\n" with intIndent 2 and bIndentFirstLine true gives
		/// "\t\ta", one newline, then "\t\tb".
		/// </summary>
		internal void OutputTo( StringBuilder sbTarget, int intIndent, bool bIndentFirstLine )
		{
			// Anything to do?
			if ( _sbBuffer.Length == 0 )
				return;

			var
				chBuffer		= ' ';
			var
				intPos			= 0;
			var
				bNewLineQueued	= false;

			// Make sure there is room for the copy
			sbTarget.EnsureCapacity( _sbBuffer.Length + intIndent );

			// Add indent if needed
			if ( bIndentFirstLine )
			{
				// A negative intIndent makes StringBuilder throw here.
				sbTarget.Append( '\t', intIndent );
			}

			while ( intPos < _sbBuffer.Length )
			{
				// Read our character, Copy it to sbTarget if it's not a CRNL;
				chBuffer = _sbBuffer[ intPos ];

				// Is this character a CR or an LF?
				switch ( chBuffer )
				{
					// Both queue a new line, so a CRLF pair only gives one
					case '\r':
					case '\n':
						bNewLineQueued = true;
						break;
					default:
						// Need a new Line with Indent?
						if ( bNewLineQueued )
						{
							// AppendLine writes Environment.NewLine, so a mix of CR and LF in the
							// source comes out as uniform line endings.
							sbTarget.AppendLine();
							sbTarget.Append( '\t', intIndent );
							bNewLineQueued = false;
						}

						sbTarget.Append( chBuffer );
						break;
				}

				// Skip onto the next character
				intPos++;
			}
		}

		/// <summary>
		/// The type and extra-info flags are not reset.
		/// </summary>
		internal void Clear()
		{
			_strSource = string.Empty;
			_strCategory = string.Empty;
			_sbBuffer.Length = 0;
		}
		
		#endregion
		
	}
}
