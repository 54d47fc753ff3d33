/*
 * Sends log messages to one LogSink, dropping any whose type shares no flag with the sink's
 * filter. The target owns the sink, so disposing the target disposes the sink.
 */
using System;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Target
{
   public class TargetSinkSingle : ILogTarget, IDisposable
   {
      private LogSink _lscSink;

      void IDisposable.Dispose()
      {
         if (_lscSink != null)
         {
            ((IDisposable)_lscSink).Dispose();
            _lscSink = null;
         }
      }

      public TargetSinkSingle(LogSink lscSink)
      {
         _lscSink = lscSink;
      }

      public MessageType MessageFilter
      {
         get
         { return Sink.Filter; }
      }

      public LogSink Sink
      {
         get
         { return _lscSink; }
      }

      public TargetCache CreateCache()
      {
         // The cache takes a snapshot of the sink's filter at creation time.
         return new TargetCache(this.FilterType(this.MessageFilter));
      }

      public static TargetCache CreateCache(MessageType mtOverride)
      {
         return new TargetCache(mtOverride);
      }

      public void WriteCache(TargetCache logCache, bool bClearMessages)
      {
         logCache.PurgeMessages(this, bClearMessages);
      }

      public MessageType FilterType(MessageType mtSource)
      {
         return (mtSource & _lscSink.Filter);
      }

      public void Write(LogMessage lmOut)
      {
         // The sink receives the masked type, not the message's full type: a message carrying two
         // type flags, sent to a sink that wants only one of them, arrives with just that flag as
         // mtOut.
         MessageType mtWork = FilterType(lmOut.Type);

         if (mtWork != MessageType.None)
         {
            Sink.WriteMessage(lmOut, mtWork);
         }
      }
   }
}
