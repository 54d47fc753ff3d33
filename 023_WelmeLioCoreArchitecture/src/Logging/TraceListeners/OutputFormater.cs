using System;
using System.IO;
using System.Text;
using WelmeLio.Core.Architecture.Logging.Formater;

namespace WelmeLio.Core.Architecture.Logging.TraceListeners
{
    /// <summary>
    /// This class is a simple message cache as well as structured formatting object.
    /// </summary>
    public class OutputFormater
        : IMessageBuffer
    {
        #region Public Properties

        /// <summary>
        /// Indentation level. This is treated as internal indentation. Such as <see cref="TraceListener"/> would set.
        /// </summary>
        public int IndentLevel
        {
            get
            {
                return _intIndentLevel;
            }
            set
            {
                _intIndentLevel = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Provides interface to <see cref="IMessageBuffer.Write(string)"/>.
        /// </summary>
        /// <param name="strText">Message to be shown.</param>
        public void Write(string strText)
        {
            _ProcessString(strText, string.Empty, false);
        }

        /// <summary>
        /// Provides interface to <see cref="IMessageBuffer.Write(string,string)"/>.
        /// </summary>
        /// <param name="strText">Message to be shown.</param>
        /// <param name="strCategory">If TimeStamping then adds a second layer of filtering. Such as sorting by <see cref="MessageType"/>.</param>
        public void Write(string strText, string strCategory)
        {
            _ProcessString(strText, strCategory, false);
        }

        /// <summary>
        /// Provides interface to <see cref="IMessageBuffer.WriteLine(string)"/>.
        /// </summary>
        /// <param name="strMessage">Message to be shown.</param>
        public void WriteLine(string strMessage)
        {
            _ProcessString(strMessage, string.Empty, true);
        }

        /// <summary>
        /// Provides interface to <see cref="IMessageBuffer.WriteLine(string,string)"/>.
        /// </summary>
        /// <param name="strMessage">Message to be shown.</param>
        /// <param name="strCategory">If TimeStamping then adds a second layer of filtering. Such as sorting by <see cref="MessageType"/>.</param>
        public void WriteLine(string strMessage, string strCategory)
        {
            _ProcessString(strMessage, strCategory, true);
        }

        /// <summary>
        /// Flush buffer data to string and reset.
        /// </summary>
        public string GetBuffer()
        {
            string strOut = _sbBuffer.ToString();

            _sbBuffer.Length = 0;
            return strOut;
        }

        /// <summary>
        /// OutputBuffer simply writes the message to the output because it was created with formatting intact.
        /// </summary>
        /// <param name="twTarget"><see cref="TextWriter"/> to write into.</param>
        public void OutputBuffer(TextWriter twTarget)
        {
            twTarget.Write(_sbBuffer);
            twTarget.Flush();
            _sbBuffer.Length = 0;
        }
        #endregion

        #region Private Methods

        private void _ProcessString(string strMessage, string strCategory, bool bCloseLine)
        {
            // Splitting on '\r' and '\n' separately turns "a\r\nb" into "a", "", "b". The empty
            // part is skipped, so CRLF, LF and CR all end exactly one line.
            string[] astrWorking = null;
            string strThis;

            bool bStamped = false;

            // A null message throws here. An empty message adds nothing and does not close an open
            // line.
            astrWorking = strMessage.Split(_acCRNL);

            for (int i = 0; i < astrWorking.Length; i++)
            {
                strThis = astrWorking[i];

                if (strThis.Length > 0)
                {
                    // The first line opened in this call gets a timestamp and later ones get the
                    // overhang indent. Text that continues a line which is already open does not
                    // count, so the next new line in the same call is still stamped.
                    if (_LineOpen(!bStamped, strCategory))
                    {
                        bStamped = true;
                    }
                    _sbBuffer.Append(strThis);

                    // Every part except the last was followed by a line break, so it closes its
                    // line. The last part stays open unless the caller asked to close it. For
                    // example, Write("ab") followed by WriteLine("c") produces one line reading
                    // "abc".
                    if (!(i < astrWorking.Length - 1 | bCloseLine))
                        continue;

                    _LineClose();
                }
                else if (i < astrWorking.Length - 1)
                {
                    _LineClose();
                }
            }
        }

        private bool _LineOpen(bool bStamp, string strCategory)
        {
            bool bStamped = false;
            if (!_bLineOpen)
            {

                // Line breaks go before a new line rather than after the old one, so the buffer
                // never ends with a trailing newline.
                if (_sbBuffer.Length > 0)
                {
                    _sbBuffer.AppendLine();
                }

                if (bStamp)
                {
                    _Output_Stamp(strCategory);
                    _Output_Indent(false);
                    bStamped = true;
                }
                else
                {
                    _Output_Indent(true);
                }
                _bLineOpen = true;
            }

            return bStamped;
        }

        private void _LineClose()
        {

            if (_bLineOpen)
            {
                _bLineOpen = false;
            }

        }

        private void _Output_Stamp(string strCategory)
        {
            // The timestamp uses local time with millisecond precision, for example 14:03:07.125.
            _sbBuffer.AppendFormat("{0:HH:mm:ss.fff}", DateTime.Now);

            // A null or empty category adds no bracket, so the tabs follow the time directly.
            if (!string.IsNullOrEmpty(strCategory))
            {
                _sbBuffer.Append("\t[");
                _sbBuffer.Append(strCategory);
                _sbBuffer.Append("]");
            }
        }

        private void _Output_Indent(bool bOverhang)
        {
            if (bOverhang)
            {
                // Continuation lines have no timestamp to push the text along, so they get one tab
                // more than stamped lines. At IndentLevel 1, a stamped line has 2 tabs after the
                // time and a continuation line has 3 tabs.
                _sbBuffer.Append('\t', _intIndentLevel + 2);
            }
            else
            {
                _sbBuffer.Append('\t', _intIndentLevel + 1);
            }
        }
        #endregion

        #region Private Attributes

        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly char[] _acCRNL = new char[] { '\r', '\n' };
        /// <summary>
        /// This is true while the last line written has not been ended. The next text appended
        /// continues that line without a timestamp or indent.
        /// </summary>
        private bool _bLineOpen;
        private int _intIndentLevel = 0;
        #endregion
    }
}
