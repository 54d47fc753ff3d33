using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Logging.Components
{
	/// <summary>
	/// Maintains collection of LogSinks and redirects messages to them.
	/// </summary>
	public class LogSinkCollection
	{
		private readonly object _syncLock = new object();
		private readonly List<LogSink> _lstSinks = new List<LogSink>();
		private MessageType _mtMasterFilter;

		/// <summary>
		/// Gets the master message type filter. By looking at this value quickly,
		/// we can eliminate write requests quickly without spinning through the sinks.
		/// </summary>
		public MessageType MasterFilter
		{
			get { return _mtMasterFilter; }
		}
		
		/// <summary>
		/// Add a LogSink instance to the collection.
		/// </summary>
		public void Add(LogSink lsNew)
		{
			lock (_syncLock)
			{
				// The subscription lets a sink that is disposed elsewhere remove itself from the
				// list without a call to Remove.
				lsNew.Disposing += LogSink_Disposing;
				_lstSinks.Add(lsNew);

				UpdateSinkMaster();
			}
		}
		
		/// <summary>
		/// Remove a LogSink instance from the collection.
		/// </summary>
		public void Remove(LogSink lsDelete, bool bClose)
		{
			lock (_syncLock)
			{
				if (_lstSinks.Contains(lsDelete))
				{
					// Unsubscribing before Dispose keeps the handler from running again and taking
					// the lock a second time on a list that is already being changed.
					lsDelete.Disposing -= LogSink_Disposing;
					_lstSinks.Remove(lsDelete);

					if (bClose)
						((IDisposable)lsDelete).Dispose();

					UpdateSinkMaster();
				}
			}
		}

		/// <summary>
		/// Clear all LogSinks from the collection.
		/// </summary>
		public void Clear(bool bClose)
		{
			lock (_syncLock)
			{
				if (bClose)
				{
					foreach (LogSink logSink in _lstSinks)
					{
						// Unhooking first matters because a handler that still ran would remove
						// items from the list that this foreach is walking, which would throw.
						logSink.Disposing -= LogSink_Disposing;
						((IDisposable)logSink).Dispose();
					}
				}

				_lstSinks.Clear();
				// The master filter must be rebuilt after every change to the list; Write depends
				// on it to skip unneeded work.
				UpdateSinkMaster();
			}
		}

		/// <summary>
		/// Handler for the Disposing event of the member LogSinks.
		/// </summary>
		private void LogSink_Disposing(object sender, EventArgs e)
		{
			lock (_syncLock)
			{
				// The master filter is not rebuilt here, so after a sink disposes itself
				// MasterFilter can still include its types.
				_lstSinks.Remove((LogSink)sender);
			}
		}

		/// <summary>
		/// Writes a message by dispatching it to all LogSinks that have a 
		/// matching filter.
		/// </summary>
		internal void Write(LogMessage lmOut)
		{
			lock (_syncLock)
			{
				WriteToSinks(lmOut);
			}
		}

		/// <summary>
		/// Writes every message held in the cache, emptying it when bClearMessages is set.
		/// </summary>
		internal void Write(LogCache logCache, bool bClearMessages)
		{
			lock (_syncLock)
			{
				foreach (LogMessage lmOut in logCache.GetMessages(bClearMessages))
					WriteToSinks(lmOut);
			}
		}

		/// <summary>
		/// Makes a pass through all registered LogSinks and dispatches the passed-in LogMessage
		/// to each one whose filter matches.
		/// </summary>
		private void WriteToSinks(LogMessage lmOut)
		{
			for (int x = 0; x < _lstSinks.Count; x++)
			{
				LogSink lsCurrent = _lstSinks[x];
				MessageType mtMatched = lsCurrent.MatchMask(lmOut.Type);

				// WriteMessage receives only the matched bits, not the full message type.
				if (mtMatched != MessageType.None)
				{
					// We ignore all errors that occur in the logging process.
					try
					{
						// An exception from one sink is swallowed so that the remaining sinks
						// still receive the message.
						lsCurrent.WriteMessage(lmOut, mtMatched);
					}
                    catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Update the master mask based on the current sinks.
		/// </summary>
		private void UpdateSinkMaster()
		{
			_mtMasterFilter = MessageType.None;

			foreach (LogSink sink in _lstSinks)
				_mtMasterFilter |= sink.Filter;
		}
	}
}
