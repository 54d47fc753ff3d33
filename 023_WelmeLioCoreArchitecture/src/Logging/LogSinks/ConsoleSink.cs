/*
 * Writes each log message to standard output as indented text, using a TextFormaterHorizontal
 * built on the sink's own extra-info processor.
 */
using System;
using System.IO;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Formater;

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
   public class ConsoleSink : LogSink
   {
      private readonly TextFormaterHorizontal _tfhFormatter;
      private readonly object _syncLock = new object();

      public ConsoleSink(MessageType mtFilter)
      : base(mtFilter)
      {
         _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
      }

      public ConsoleSink(MessageType mtFilter, AdditionalInfo aiExtraInfo)
      : base(mtFilter, aiExtraInfo)
      {
         _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
      }

      protected override void DisposeObject(bool bDisposing)
      {
         base.DisposeObject(bDisposing);
      }

      #region ILogSink Members
      public override void WriteMessage(LogMessage lmMessage, MessageType mtOut)
      {
         // The lock serialises use of the single formatter and its buffer, so text from concurrent
         // messages does not interleave.
         lock (_syncLock)
         {
            _tfhFormatter.OpenMessage(lmMessage, this.MakeExtraInfo(AdditionalInfo.None));
            _tfhFormatter.WriteLine(lmMessage);
            // Passing true lets the formatter add a call stack when the extra-info settings ask
            // for one.
            _tfhFormatter.CloseMessage(true);

            // A new writer over standard output is created and disposed for each message; the
            // trailing WriteLine puts a line break between messages.
            using (StreamWriter swTarget = new StreamWriter(Console.OpenStandardOutput()))
            {
               _tfhFormatter.OutputBuffer(swTarget);
               swTarget.WriteLine();
            }
         }
      }
      #endregion ILogSink Members
   }
}
