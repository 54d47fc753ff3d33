/*
 * Formats log messages as indented text in an internal StringBuilder, then hands the text out
 * through GetBuffer or OutputBuffer, both of which empty the buffer afterwards. OpenMessage must
 * come first: it writes a header line, and Write and WriteLine do nothing until it has run.
 * CloseMessage can add a call stack and ends the message. Two flags carry state between calls: one
 * for the open message, and one for an open line. The line flag decides whether the next text
 * starts a new line, with a line break, tabs and an optional prefix, or continues the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Formater
{
   public class TextFormaterHorizontal : IMessageFormater, IMessageBuffer
   {
      /// <summary>
      /// Belongs to the owning sink; OpenMessage overwrites its ExtraInfo, so the header reflects
      /// the latest message's settings.
      /// </summary>
      private readonly AdditionalInfoProcessor _aiAddInfo;
      private readonly char[] _acCRNL = new char[2] { '\r', '\n' };
      /// <summary>
      /// Stays true from _LineOpen until _LineClose; while it is set, later _LineOpen calls append
      /// to the current line instead of starting another.
      /// </summary>
      private bool _bLineOpen;
      private readonly StringBuilder _sbBuffer = new StringBuilder();
      private bool _bMessageOpen;
      private int _intIndentLevel;

      public TextFormaterHorizontal(AdditionalInfoProcessor aiExtraInfo)
      {
         _aiAddInfo = aiExtraInfo;
      }

      /// <summary>
      /// Base tab count for every line. For example, with 1, plain lines get 3 tabs and prefixed
      /// lines get 2 tabs after the prefix.
      /// </summary>
      public int IndentLevel
      {
         get
         { return _intIndentLevel; }
         set
         { _intIndentLevel = value; }
      }

      public void OpenMessage(LogMessage mbMessage, AdditionalInfo aiExtraInfoSink)
      {
         if (!_bMessageOpen)
         {
            // The message's flags are ORed with the sink's, so either side can ask for an
            // extra-info item.
            _aiAddInfo.ExtraInfo = mbMessage.ExtraInfo | aiExtraInfoSink;

            // Source is passed as the category and Category as the sub-category, so an empty
            // Source makes the timestamp the header's prefix.
            _WriteAdditionalInfo(mbMessage.Source, mbMessage.Category);
            _bMessageOpen = true;
         }
      }

      public bool IsMessageOpen()
      {
         return _bMessageOpen;
      }

      public void Write(string strText)
      {
         if (_bMessageOpen)
         {
            _WriteString(strText, false);
         }
      }

      public void Write(LogMessage mbMessage)
      {
         // Empty messages are skipped entirely, so no blank indented line appears.
         if (_bMessageOpen && mbMessage.Message.Length > 0)
         {
            _LineOpen(string.Empty);
            // The message writes itself straight into the shared buffer, at the same IndentLevel+2
            // depth as plain lines; the line stays open so later writes continue it.
            mbMessage.OutputTo(_sbBuffer, _intIndentLevel + 2, false);
         }
      }

      public void WriteLine(string strMessage)
      {
         if (_bMessageOpen)
         {
            _WriteString(strMessage, true);
         }
      }

      public void WriteLine(LogMessage mbMessage)
      {
         if (_bMessageOpen && mbMessage.Message.Length > 0)
         {
            _LineOpen(string.Empty);
            mbMessage.OutputTo(_sbBuffer, _intIndentLevel + 2, false);
            _LineClose();
         }
      }

      public void CloseMessage(bool bIncludeCallStack)
      {
         if (_bMessageOpen)
         {
            // The stack is written only when the caller asks for it and the extra-info settings
            // also call for one.
            if (bIncludeCallStack && _aiAddInfo.NeedCallStack)
            {
               _WriteCallstack(_aiAddInfo.BuildCallStack(), "Call Stack");
            }

            // Closing the line here makes the next message's header start on a fresh line.
            _LineClose();
            _bMessageOpen = false;
         }
      }

      public string GetBuffer()
      {
         string strWork = _sbBuffer.ToString();

         // Setting Length to 0 empties the builder, so a second GetBuffer call with no writes in
         // between returns an empty string.
         _sbBuffer.Length = 0;

         return strWork;
      }

      public void OutputBuffer(TextWriter twTarget)
      {
         // The text is flushed to the writer before the buffer is emptied.
         twTarget.Write(_sbBuffer);
         twTarget.Flush();

         _sbBuffer.Length = 0;
      }

      private void _WriteAdditionalInfo(string strCategory, string strSubCategory)
      {
         if (String.IsNullOrEmpty(strCategory))
         {
            _LineOpen(_aiAddInfo.TimeStamp);
         }
         else
         {
            _LineOpen(strCategory);
         }

         // When no extra info is wanted, the header line is left open and the first body text
         // continues on it after the prefix and tabs. Otherwise the bracketed list is written and
         // the line is closed.
         if (_aiAddInfo.NeedInfo)
         {
            _sbBuffer.Append("[");

            foreach (AdditionalInfoProcessor.Context acInfo in _aiAddInfo.ItemsSet)
            {
               // Index 0 gets no separator, so two items print as [a, b].
               if (acInfo.Index > 0)
               {
                  _sbBuffer.Append(", ");
               }

               _sbBuffer.Append(acInfo.Value);
            }

            _sbBuffer.Append("]");

            if (!string.IsNullOrEmpty(strSubCategory))
            {
               _sbBuffer.Append(" - ");
               _sbBuffer.Append(strSubCategory);
            }

            _LineClose();
         }
      }

      private void _WriteString(string strMessage, bool bCloseLine)
      {
         string[] astrLines = null;

         // Splitting on \r and \n separately turns \r\n into an empty piece, which the length
         // check skips. For example, "a\r\nb" gives a, empty, b, which becomes two output lines.
         astrLines = strMessage.Split(_acCRNL);

         for (int x = 0; x < astrLines.Length; x++)
         {
            string strLine = astrLines[x];

            if (strLine.Length > 0)
            {
               _LineOpen(String.Empty);

               _sbBuffer.Append(strLine);

               // Every non-empty piece except the last closes its line. The last piece stays open
               // so a following Write continues it, unless bCloseLine is set.
               if (x < astrLines.Length - 1
               || bCloseLine)
               {
                  _LineClose();
               }
            }
         }

         // Also closes a line left open by an earlier Write when this text has no non-empty
         // pieces, for example WriteLine("") after Write("x").
         if (bCloseLine)
         {
            _LineClose();
         }
      }

      private void _WriteCallstack(String[] astrLines, string strStamp)
      {
         for (int x = 0; x < astrLines.Length; x++)
         {
            String strLine = astrLines[x];

            // The first frame line carries the stamp as its prefix; later frame lines are indented
            // plain lines, and every line is marked with "* ".
            if (x == 0)
            {
               _LineOpen(strStamp);
            }
            else
            {
               _LineOpen(String.Empty);
            }

            _sbBuffer.Append("* ");
            _sbBuffer.Append(strLine);

            // The last frame line stays open; CloseMessage closes it right after this call.
            if (x < astrLines.Length - 1)
            {
               _LineClose();
            }
         }
      }

      private void _LineOpen(string strPrefix)
      {
         if (!_bLineOpen)
         {
            // No line break goes before the very first line, so the buffer never starts with an
            // empty line.
            if (_sbBuffer.Length > 0)
            {
               _sbBuffer.AppendLine();
            }

            if (string.IsNullOrEmpty(strPrefix))
            {
               _Output_Indent(true);
            }
            else
            {
               _sbBuffer.Append(strPrefix);
               _Output_Indent(false);
            }

            _bLineOpen = true;
         }
      }

      /// <summary>
      /// Only the flag is cleared; the line break itself is written by the next _LineOpen.
      /// </summary>
      private void _LineClose()
      {
         if (_bLineOpen)
         {
            _bLineOpen = false;
         }
      }

      private void _Output_Indent(bool bOverhang)
      {
         if (bOverhang)
         {
            _sbBuffer.Append('\t', _intIndentLevel + 2);
         }
         else
         {
            _sbBuffer.Append('\t', _intIndentLevel + 1);
         }
      }
   }
}
