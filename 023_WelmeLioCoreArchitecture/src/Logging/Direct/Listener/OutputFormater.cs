using System;
using System.Text;
using System.IO;
using WelmeLio.Core.Architecture.Logging.Interface;


namespace WelmeLio.Core.Architecture.Logging.Direct.Listener
{
	/// <summary>
	///   Represents a stream of (presumably appended) logging or debug messages.
	/// </summary>
	public class OutputFormater : IMessageBuffer
	{
		#region Private and Protected Fields

		/// <summary>
		///   This is the buffer representing the message stream we've amassed.
		/// </summary>
		private readonly StringBuilder _sbBuffer = new StringBuilder();

		private readonly Char[] _acCRNL = new Char[] { '\r', '\n' };

		/// <summary>
		///   True if we are expecting a newline.
		/// </summary>
		private bool _bLineOpen;

		/// <summary>
		///   Indent level.
		/// </summary>
		private int _intIndentLevel;

		#endregion


		/// <summary>
		///   Provide the indent level.
		/// </summary>
		public int IndentLevel
		{
			get {
				return _intIndentLevel;
			}
			set {
				_intIndentLevel = value;
			}
		}

		/// <summary>
		///   Write text to buffer.
		///   This isn't necessarily a complete line.  The decoration (timestamp, indent) is
		///   added automatically if it's the start of a line.
		/// </summary>
		/// <param name="strText">Output text.</param>
		public void Write(string strText)
		{
			_ProcessString(strText, String.Empty, false);
		}

		/// <summary>
		///   Write text to buffer.
		///   This isn't necessarily a complete line.  The decoration (timestamp, indent) is
		///   added automatically if it's the start of a line.
		/// </summary>
		/// <param name="strText">Output text.</param>
		/// <param name="strCategory">Optional message category.</param>
		public void Write(string strText, string strCategory)
		{
			_ProcessString(strText, strCategory, false);
		}

		/// <summary>
		///   Write text to buffer.
		///   This ends a line as well.
		/// </summary>
		/// <param name="strMessage">Output text.</param>
		public void WriteLine(string strMessage)
		{
			_ProcessString(strMessage, String.Empty, true);
		}

		/// <summary>
		///   Write text to buffer.
		///   This ends a line as well.
		/// </summary>
		/// <param name="strMessage">Output text.</param>
		/// <param name="strCategory">Optional message category.</param>
		public void WriteLine(string strMessage, string strCategory)
		{
			_ProcessString(strMessage, strCategory, true);
		}

		/// <summary>
		///	  Return the message buffer and clear it.
		/// </summary>
		/// <returns>Buffer with current contents.</returns>
		public string GetBuffer()
		{
			string strValue = _sbBuffer.ToString();
			_sbBuffer.Length = 0;
			return strValue;
		}

		public void OutputBuffer(TextWriter twTarget)
		{
			// Writes the StringBuilder's text, then clears it, so each buffered block is sent only
			// once.
			twTarget.Write(_sbBuffer);
			twTarget.Flush();
			_sbBuffer.Length = 0;
		}

		/// <summary>
		///   Split the message into lines and append them to the buffer with their decoration.
		/// </summary>
		/// <param name="strMessage">Message to display.</param>
		/// <param name="strCategory">Message category.</param>
		/// <param name="bCloseLine">True if the line should be closed as part of this call.</param>
		private void _ProcessString(string strMessage, string strCategory, bool bCloseLine)
		{
			string[] aastrParts = null;
			string strPart;
			int intI = 0;
			bool bStamped = false;

			// Split on embedded line breaks (we write our own).
			aastrParts = strMessage.Split(_acCRNL);
			for (intI = 0; intI < aastrParts.Length; intI++) {
				strPart = aastrParts[intI];

				// Only worry about strings that are longer than an empty string obviously...
				if (strPart.Length > 0) {
					// If this is the first part after an NL, stamp it.
					if (_LineOpen(!bStamped, strCategory)) {
						bStamped = true;
					}

					_sbBuffer.Append(strPart);

					// If there are more parts following the non-empty part, close the line now.
					if ((intI < aastrParts.Length - 1) | bCloseLine) {
						_LineClose();
					}
				}
				else if (intI < aastrParts.Length - 1) {
					_LineClose();
				}
			}
		}

		/// <summary>
		///   Open a line if one hasn't been opened already.
		/// </summary>
		/// <param name="bStamp">True if this new line should be time stamped.</param>
		/// <param name="strCategory">Category to display (if any).</param>
		/// <returns>True if the line was stamped with a time stamp, false otherwise...</returns>
		private bool _LineOpen(bool bStamp, string strCategory)
		{
			bool bStompStamp = false;

			if (!_bLineOpen) {
				if (_sbBuffer.Length > 0) {
					// The line break between lines is added when the next line opens, so the
					// buffer never ends with a newline.
					_sbBuffer.AppendLine();
				}
				if (bStamp) {
					_Output_Stamp(strCategory);
					_Output_Indent(false);
					bStompStamp = true;
				}
				else {
					_Output_Indent(true);
				}
				_bLineOpen = true;
			}

			return bStompStamp;
		}

		/// <summary>
		///   Close an old line if one was opened.
		/// </summary>
		private void _LineClose()
		{
			if (_bLineOpen) {
				_bLineOpen = false;
			}
		}


		/// <summary>
		///   Output a line stamp.
		/// </summary>
		/// <param name="strCategory">Message category to display.</param>
		private void _Output_Stamp(string strCategory)
		{
			_sbBuffer.AppendFormat("{0:HH:mm:ss.fff}", DateTime.Now);
			if (!String.IsNullOrEmpty(strCategory)) {
				_sbBuffer.Append("\t[");
				_sbBuffer.Append(strCategory);
				_sbBuffer.Append("]");
			}
		}

		/// <summary>
		///   Output the indent level.
		///   Indent level 0 is just a single tab.
		///   Otherwise, indent is done to the current indent level.
		/// </summary>
		/// <param name="bOverhang">True if to indent one extra level (for continuation lines).</param>
		private void _Output_Indent(bool bOverhang)
		{
			if (bOverhang) {
				// Example: at indent level 1, a stamped line gets 2 tabs and a continuation line
				// gets 3.
				_sbBuffer.Append('\t', _intIndentLevel + 2);
			}
			else {
				_sbBuffer.Append('\t', _intIndentLevel + 1);
			}
		}

	}
}
