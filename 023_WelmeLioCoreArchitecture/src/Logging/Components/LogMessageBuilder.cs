using System;
using System.Text;

namespace WelmeLio.Core.Architecture.Logging.Components
{
	/// <summary>
	/// Used for preparing a message for logging.
	/// </summary>
	public class LogMessageBuilder
	{
		/// <summary>
		/// Source and category start as empty strings, so a builder made without them hands empty
		/// text, not null, to the LogMessage.
		/// </summary>
		private string _strSource = string.Empty;
		private string _strCategory = string.Empty;
		private MessageType _messageType;
		/// <summary>
		/// Left at its default unless a constructor or ExtraInfo sets it; Clear resets it to
		/// AdditionalInfo.None.
		/// </summary>
		private AdditionalInfo _aiExtraInfo;
		private readonly StringBuilder _sbBuffer = new StringBuilder();

		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LogMessageBuilder (MessageType messageType)
		{
			_messageType = messageType;
		}

		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LogMessageBuilder (string strSource, MessageType messageType)
		{
			_strSource = strSource;
			_messageType = messageType;
		}
		
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LogMessageBuilder (string strSource, string strCategory, MessageType messageType)
		{
			_strSource = strSource;
			_strCategory = strCategory;
			_messageType = messageType;
		}
		
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LogMessageBuilder (AdditionalInfo aiExtraInfo, MessageType messageType)
		{
			_aiExtraInfo = aiExtraInfo;
			_messageType = messageType;
		}
		
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LogMessageBuilder (string strSource, AdditionalInfo aiExtraInfo, MessageType messageType)
		{
			_strSource = strSource;
			_aiExtraInfo = aiExtraInfo;
			_messageType = messageType;
		}
		
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LogMessageBuilder (string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType messageType)
		{
			_strSource = strSource;
			_strCategory = strCategory;
			_aiExtraInfo = aiExtraInfo;
			_messageType = messageType;
		}

		/// <summary>
		/// Gets or sets the type of the message.
		/// </summary>
		public MessageType Type
		{
			get { return _messageType; }
			set { _messageType = value; }
		}
		
		/// <summary>
		/// Gets or sets the source of the message.
		/// </summary>
		public string Source
		{
			get { return _strSource; }
			set { _strSource = value; }
		}
		
		/// <summary>
		/// Gets or sets the category of the message.
		/// </summary>
		public string Category
		{
			get { return _strCategory; }
			set { _strCategory = value; }
		}
		
		/// <summary>
		/// Gets or sets the additional information to output with the message.
		/// </summary>
		public AdditionalInfo ExtraInfo
		{
			get { return _aiExtraInfo; }
			set { _aiExtraInfo = value; }
		}
		
		/// <summary>
		/// Gets the total length of the message.
		/// </summary>
		public int MessageLength
		{
			get { return _sbBuffer.Length; }
		}
		
		/// <summary>
		/// Writes a Boolean value to the message.
		/// </summary>
		public void Write(bool value)
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes an unsigned byte to the message.
		/// </summary>
		public void Write(byte value) 
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a character to the message.
		/// </summary>
		public void Write(char value)
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a decimal value to the message.
		/// </summary>
		public void Write(decimal value)
		{
			_sbBuffer.Append(value);
		}
		
		/// <summary>
		/// Writes a double-precision floating point value to the message.
		/// </summary>
		public void Write(double value)
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a character array to the message.
		/// </summary>
		public void Write(char[] value)
		{
			_sbBuffer.Append(value);
		}
		
		/// <summary>
		/// Writes a two-byte signed integer to the message.
		/// </summary>
		public void Write(short value)
		{
			_sbBuffer.Append(value);
		}
		
		/// <summary>
		/// Writes a four-byte signed integer to the message.
		/// </summary>
		public void Write(int value)
		{
			_sbBuffer.Append(value);
		}
		
		/// <summary>
		/// Writes an eight-byte signed integer to the message.
		/// </summary>
		public void Write(long value)
		{
			_sbBuffer.Append(value);
		}
		
		/// <summary>
		/// Writes the text representation of an object to the message.
		/// </summary>
		public void Write(object value)
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a signed byte to the message.
		/// </summary>
		public void Write(sbyte value)
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a single-precision floating point value to the message.
		/// </summary>
		public void Write(float value) 
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a string to the message.
		/// </summary>
		public void Write(string value)
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a two-byte unsigned integer to the message.
		/// </summary>
		public void Write(ushort value) 
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a four-byte unsigned integer to the message.
		/// </summary>
		public void Write(uint value) 
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes an eight-byte unsigned integer to the message.
		/// </summary>
		public void Write(ulong value) 
		{
			_sbBuffer.Append(value);
		}

		/// <summary>
		/// Writes a time span to the message.
		/// </summary>
		public void Write(TimeSpan tsValue) 
		{
			// Whole days are folded into the hours: 1 day 2 h 3 min 4.005 s prints "26:03:04.005".
			// Milliseconds always use three digits, so 5 ms prints "005" and 123 ms prints "123".
			_sbBuffer.AppendFormat("{0:00}:{1:00}:{2:00}.{3:000}", (long)tsValue.Days * 24 + tsValue.Hours, tsValue.Minutes, tsValue.Seconds, tsValue.Milliseconds);
		}
		
		/// <summary>
		/// Writes a character repeated a number of times to the message.
		/// </summary>
		public void Write(char value, int repeatCount)
		{
			// Zero or negative counts write nothing, where StringBuilder.Append would throw on a
			// negative count.
			if (repeatCount > 0)
				_sbBuffer.Append(value, repeatCount);
		}
		
		/// <summary>
		/// Writes a string to the message.
		/// </summary>
		public void Write(string value, int startIndex, int count)
		{
			_sbBuffer.Append(value, startIndex, count);
		}
		
		/// <summary>
		/// Writes a character array to the message.
		/// </summary>
		public void Write(char[] value, int startIndex, int charCount)
		{
			_sbBuffer.Append(value, startIndex, charCount);
		}
		
		/// <summary>
		/// Writes a formatted text to the message.
		/// </summary>
		public void WriteFormat(string format, object arg0)
		{
			_sbBuffer.AppendFormat(format, arg0);
		}
		
		/// <summary>
		/// Writes a formatted text to the message.
		/// </summary>
		public void WriteFormat(string format, params object[] args)
		{
			_sbBuffer.AppendFormat(format, args);
		}
		
		/// <summary>
		/// Writes a formatted text to the message.
		/// </summary>
		public void WriteFormat(IFormatProvider provider, string format, params object[] args)
		{
			_sbBuffer.AppendFormat(provider, format, args);
		}
		
		/// <summary>
		/// Writes a formatted text to the message.
		/// </summary>
		public void WriteFormat(string format, object arg0, object arg1)
		{
			_sbBuffer.AppendFormat(format, arg0, arg1);
		}

		/// <summary>
		/// Writes a formatted text to the message.
		/// </summary>
		public void WriteFormat(string format, object arg0, object arg1, object arg2)
		{
			_sbBuffer.AppendFormat(format, arg0, arg1, arg2);
		}

		/// <summary>
		/// Writes a carriage return and line feed to the message.
		/// </summary>
		public void WriteLine()
		{
			_sbBuffer.AppendLine();
		}
		
		/// <summary>
		/// Writes a string followed by carriage return and line feed to the message.
		/// </summary>
		public void WriteLine(string value)
		{
			_sbBuffer.AppendLine(value);
		}

		/// <summary>
		/// Writes a carriage return and line feed to the message, if the message already contains text.
		/// </summary>
		public void WriteSeparatorLine()
		{
			// Keeps a message from starting with a blank line while still separating later
			// sections.
			if (_sbBuffer.Length > 0)
				_sbBuffer.AppendLine();
		}
		
		/// <summary>
		/// Convert the content of the message to an instance of LogMessage.
		/// </summary>
		public LogMessage ToLogMessage()
		{
			return new LogMessage(_strSource, _strCategory, _aiExtraInfo, _messageType, _sbBuffer.ToString());
		}

		/// <summary>
		/// Convert the content of the message to an instance of LogMessage with the message type masked by the specified type.
		/// </summary>
		public LogMessage ToLogMessage(MessageType messageType)
		{
			// The result holds only the bits in both types; with no shared bit it is the zero
			// value.
			return new LogMessage(_strSource, _strCategory, _aiExtraInfo, _messageType & messageType, _sbBuffer.ToString());
		}

		/// <summary>
		/// Reset the builder for reuse.
		/// </summary>
		public void Clear()
		{
			// The message type is kept, so a reused builder keeps its last type until Type is set
			// again.
			_strSource = string.Empty;
			_strCategory = string.Empty;
			_aiExtraInfo = AdditionalInfo.None;
			// Setting Length to zero keeps the allocated capacity for the next message.
			_sbBuffer.Length = 0;
		}

		/// <summary>
		/// Output the message to the specified StringBuilder.
		/// </summary>
		internal void OutputTo(StringBuilder sbTarget)
		{
			sbTarget.Append(_sbBuffer);
		}

		/// <summary>
		/// Output the message to the specified StringBuilder.
		/// </summary>
		internal void OutputTo(StringBuilder sbTarget, int intIndent, bool bIndentFirstLine)
		{
			// An empty message writes nothing, not even the first-line indent.
			if (_sbBuffer.Length == 0)
				return;

			// Only a capacity hint; extra indents after each line break grow the target as needed.
			sbTarget.EnsureCapacity(_sbBuffer.Length + intIndent);

			if (bIndentFirstLine)
				sbTarget.Append('\t', intIndent);

			bool bIndent = false;

			for (int x = 0; x < _sbBuffer.Length; x++)
			{
				char ch = _sbBuffer[x];

				// Any run of CR and LF characters collapses into one pending break. The break is
				// written only when a later visible character arrives, so trailing line breaks are
				// dropped and blank lines in the middle vanish. For example, "a\r\n\r\nb" with
				// indent 1 gives "a", a newline, then a tab and "b".
				if (ch == '\n' || ch == '\r')
				{
					bIndent = true;
					continue;
				}

				if (bIndent)
				{
					sbTarget.AppendLine();
					sbTarget.Append('\t', intIndent);
					bIndent = false;
				}

				sbTarget.Append(ch);
			}
		}
	}
}
