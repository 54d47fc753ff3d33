/*
 * Routes log messages to a collection of sinks when their type passes the collection's master
 * filter. It can also create TargetCache instances whose messages are later replayed back through
 * Write.
 */
using System;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Interface;

namespace WelmeLio.Core.Architecture.Logging.Target
{
   public class TargetSinkMulti : ILogTarget, IDisposable
   {
      private LogSinkCollection _lscSinks = new LogSinkCollection();

      void IDisposable.Dispose()
      {
         // Clears the sinks, passing true to Clear, and drops the collection; after this, any
         // member that reads _lscSinks sees null.
         if (_lscSinks != null)
         {
            _lscSinks.Clear(true);
            _lscSinks = null;
         }
      }

      public MessageType MessageFilter
      {
         get { return _lscSinks.MasterFilter; }
      }

      public LogSinkCollection Sinks
      {
         get { return _lscSinks; }
      }

      public TargetCache CreateCache()
      {
         // MasterFilter ANDed with itself is just MasterFilter, so the cache takes the master
         // filter as it stands now; later filter changes don't reach the cache.
         return new TargetCache(this.FilterType(this.MessageFilter));
      }

      public static TargetCache CreateCache(MessageType mtOverride)
      {
         return new TargetCache(mtOverride);
      }

      public void WriteCache(TargetCache logCache, bool bClearMessages)
      {
         // Replays cached messages through Write, so each one is checked again against the current
         // master filter.
         logCache.PurgeMessages(this, bClearMessages);
      }

      public MessageType FilterType(MessageType mtSource)
      {
         return (mtSource & _lscSinks.MasterFilter);
      }

      public void Write(LogMessage lmOut)
      {
         if (FilterType(lmOut.Type) != MessageType.None)
         {
            this.Sinks.Write(lmOut);
         }
      }
   }
}
