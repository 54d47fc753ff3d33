using System;
using System.Text;


namespace WelmeLio.Core.Architecture.Logging.Components
{
	/// <summary>
	///   This class stores information that represents a formatted logging message.
	///   It is not a general purpose message container since it actually stores
	///   a string rather than an object as it message content.
	/// </summary>
	public class LogMessage
	{
		private readonly MessageType _messageType;

		private readonly string _strSource;
		private readonly string _strCategory;
		private readonly AdditionalInfo _aiExtraInfo;

		private readonly string _messageContent;

		public LogMessage(string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType messageType, string messageContent)
		{
			_strSource = strSource;
			_strCategory = strCategory;
			_aiExtraInfo = aiExtraInfo;
			_messageType = messageType;
			_messageContent = messageContent;
		}



		public MessageType Type
		{
			get {
				return _messageType;
			}
		}

		public string Source
		{
			get {
				return _strSource;
			}
		}

		public string Category
		{
			get {
				return _strCategory;
			}
		}

		public AdditionalInfo ExtraInfo
		{
			get {
				return _aiExtraInfo;
			}
		}

		public string Message
		{
			get {
				return _messageContent;
			}
		}


		internal void OutputTo(StringBuilder sbTarget)
		{
			sbTarget.Append(_messageContent);
		}

		/// <summary>
		///   Write the message to the specified string builder.
		/// </summary>
		/// <param name="sbTarget">Target string builder object.</param>
		/// <param name="intIndent">Number of tabs to indent.</param>
		/// <param name="bIndentFirstLine">If false, do not output the first line's indent level.</param>
		internal void OutputTo(StringBuilder sbTarget, int intIndent, bool bIndentFirstLine)
		{
			// Empty content writes nothing, not even the first-line indent.
			if (_messageContent.Length == 0) {
				return;
			}

			int intI = 0;
			bool bNewLine = false;
			char chNext;

			sbTarget.EnsureCapacity(_messageContent.Length + intIndent);
			if (bIndentFirstLine) {
				sbTarget.Append('\t', intIndent);
			}

			while (intI < _messageContent.Length)
			{
				chNext = _messageContent[intI];
				// Any run of CR or LF characters becomes a single line break, so blank lines are
				// dropped and trailing line breaks are never written.
				if ((chNext == '\n') || (chNext == '\r')) {
					bNewLine = true;
				}
				else {
					if (bNewLine) {
						// The line break is written only once a visible character follows it, and
						// each following line is indented by intIndent tabs.
						sbTarget.AppendLine();
						sbTarget.Append('\t', intIndent);
						bNewLine = false;
					}
					sbTarget.Append(chNext);
				}
				intI++;
			}

		}
	}
}
