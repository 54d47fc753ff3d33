/*
 * Formats log messages as plain text in a StringBuilder. Extra-info items come first, one per line
 * as name, colon, tab, value, followed by the message body. GetBuffer or OutputBuffer hands the
 * text out and empties the buffer. OpenMessage must come first, since writes are ignored outside
 * an open message, and CloseMessage can append a call stack. A line flag decides whether a write
 * starts a new line or continues the current one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Formater
{
    public class TextFormaterVirtical : IMessageFormater, IMessageBuffer
    {
        private readonly AdditionalInfoProcessor _aiAddInfo;
        private bool _bLineOpen;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private bool _bMessageOpen;

        public TextFormaterVirtical(AdditionalInfoProcessor aiExtraInfo)
        {
            this._aiAddInfo = aiExtraInfo;
        }

        #region IMessageFormater Members
        public void OpenMessage(LogMessage mbMessage, AdditionalInfo aiExtraInfoSink)
        {
            if (!_bMessageOpen)
            {
                // The message's and the sink's extra-info flags are ORed, so either side can
                // request an item.
                _aiAddInfo.ExtraInfo = mbMessage.ExtraInfo | aiExtraInfoSink;

                _WriteAdditionalInfo();
                _bMessageOpen = true;
            }
        }

        public bool IsMessageOpen()
        {
            return _bMessageOpen;
        }

        public void Write(string strMessage)
        {
            if (_bMessageOpen)
            {
                _LineOpen();
                // No line is closed here, so a following Write continues the same line.
                _sbBuffer.Append(strMessage);
            }
        }

        public void Write(LogMessage mbMessage)
        {
            if (_bMessageOpen)
            {
                _LineOpen();
                mbMessage.OutputTo(_sbBuffer);
            }
        }

        public void WriteLine(string strMessage)
        {
            if (_bMessageOpen)
            {
                _LineOpen();
                _sbBuffer.Append(strMessage);
                _LineClose();
            }
        }

        public void WriteLine(LogMessage mbMessage)
        {
            if (_bMessageOpen)
            {
                _LineOpen();
                mbMessage.OutputTo(_sbBuffer);
                _LineClose();
            }
        }

        public void CloseMessage(bool bIncludeCallStack)
        {
            if (_bMessageOpen)
            {
                if (bIncludeCallStack && _aiAddInfo.NeedCallStack)
                {
                    // The stack block gets its own heading line; the processor writes the frames
                    // into the buffer using the given separator and "* " marker.
                    _sbBuffer.Append("\r\nCall Stack:\r\n");
                    _aiAddInfo.WriteFormatedCallStack(_sbBuffer, "\r\n", "* ", string.Empty);
                }
                _bMessageOpen = false;
            }
        }

        public string GetBuffer()
        {
            string strWork = _sbBuffer.ToString();
            // Emptying the builder after copying means each call returns only the text written
            // since the last hand-off.
            _sbBuffer.Length = 0;
            return strWork;
        }

        public void OutputBuffer(TextWriter twTarget)
        {
            twTarget.Write(_sbBuffer);
            twTarget.Flush();

            _sbBuffer.Length = 0;
        }
        #endregion IMessageFormater Members

        private void _WriteAdditionalInfo()
        {
            if (_aiAddInfo.NeedInfo)
            {
                // Each item becomes its own line ending in a line break, so the block always ends
                // on a fresh line.
                foreach (AdditionalInfoProcessor.Context acInfo in _aiAddInfo.ItemsSet)
                {
                    _sbBuffer.Append(acInfo.Name);
                    _sbBuffer.Append(":\t");
                    _sbBuffer.Append(acInfo.Value);
                    _sbBuffer.AppendLine();
                }
            }
        }

        private void _LineOpen()
        {
            if (!_bLineOpen)
            {
                // A line break is written before every new line, even at the start of the buffer.
                // After the header block, which already ends in a line break, this leaves one
                // blank line before the body.
                _sbBuffer.AppendLine();
                _bLineOpen = true;
            }
        }

        private void _LineClose()
        {
            if (_bLineOpen)
            {
                _bLineOpen = false;
            }
        }
    }
}
