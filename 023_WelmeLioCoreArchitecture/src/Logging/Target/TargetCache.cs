/*
 * Keeps log messages in memory, taking only types that pass a filter mask fixed at construction.
 * The cached messages can be counted by type and replayed into another ILogTarget. One lock guards
 * the list during adding, counting and replay.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Target
{
   public class TargetCache : ILogTarget, IDisposable
   {
      private readonly object _syncLock = new object();
      private readonly MessageType _mtMaster = MessageType.All;
      private readonly List<LogMessage> _lstMessages = new List<LogMessage>();

      void IDisposable.Dispose()
      { }

      /// <summary>
      /// Internal, so code outside this assembly gets caches only through the targets' CreateCache
      /// methods.
      /// </summary>
      internal TargetCache(MessageType mtMaster)
      {
         _mtMaster = mtMaster;
      }

      public MessageType MessageFilter
      {
         get
         { return _mtMaster; }
      }

      public MessageType FilterType(MessageType mtSource)
      {
         // A bitwise AND of flags: a type that shares no flag with the mask gives None, and Write
         // drops that message.
         return (mtSource & _mtMaster);
      }

      public void Write(LogMessage lmOut)
      {
         if (FilterType(lmOut.Type) != MessageType.None)
         {
            _CacheAdd(lmOut);
         }
      }

      public int CountType(MessageType mtCount)
      {
         int intCount = 0;

         lock (_syncLock)
            foreach (LogMessage lmMessage in _lstMessages)
               if ((lmMessage.Type & mtCount) != MessageType.None)
                  intCount++;

         return intCount;
      }

      /// <summary>
      /// Messages are replayed in insertion order while the lock is held, and the receiving target
      /// applies its own filter. With bClearMessages false they stay cached and can be replayed
      /// again.
      /// </summary>
      public void PurgeMessages(ILogTarget logTarget, bool bClearMessages)
      {
         lock (_syncLock)
         {
            foreach (LogMessage lmMessage in _lstMessages)
            {
               logTarget.Write(lmMessage);
            }

            if (bClearMessages)
            {
               _lstMessages.Clear();
            }
         }
      }

      private void _CacheAdd(LogMessage logMessage)
      {
         lock (_syncLock)
         {
            _lstMessages.Add(logMessage);
         }
      }
   }
}
