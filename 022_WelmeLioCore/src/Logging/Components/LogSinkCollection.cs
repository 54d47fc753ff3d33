/*
 * Keeps a lock-guarded list of log sinks, sends each message to the sinks whose mask matches its
 * type, and caches the union of all sink filters in MasterFilter so callers can drop messages no
 * sink wants. Add, Remove and Clear recompute that union after changing the list, and sinks that
 * dispose themselves are taken out through their Disposing event.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Logging.Components {
	public class LogSinkCollection {
		private readonly object		_objLock			= new object();
		private readonly List<LogSink>	_lstSinks		= new List<LogSink>();
		/// <summary>
		/// Bitwise OR of every sink's Filter, rebuilt by UpdateSinkMaster; None while the list is
		/// empty.
		/// </summary>
		private MessageType			_mtMasterFilter		= MessageType.None;

		public MessageType MasterFilter {
			get { return _mtMasterFilter; }
		}

		public void Add(LogSink lsNew) {
			lock(_objLock) {
				lsNew.Disposing	+= LogSink_Disposing;
				_lstSinks.Add(lsNew);
				UpdateSinkMaster();
			}
		}

		public void Remove(LogSink lsDelete, bool bClose) {
			lock(_objLock) {
				if(_lstSinks.Contains(lsDelete)) {
					lsDelete.Disposing -= LogSink_Disposing;
					_lstSinks.Remove(lsDelete);
					// The handler is unhooked and the sink removed before disposal, so disposing
					// it here does not run LogSink_Disposing.
					if(bClose) { ((IDisposable)lsDelete).Dispose(); }
					UpdateSinkMaster();
				}
			}
		}

		public void Clear(bool bClose) {
			lock(_objLock) {
				if(bClose) {
					foreach(LogSink lsCurrent in _lstSinks) {
						lsCurrent.Disposing -= LogSink_Disposing;
						((IDisposable)lsCurrent).Dispose();
					}
				}
				_lstSinks.Clear();
				UpdateSinkMaster();
			}
		}

		internal void Write(LogMessage lmOut) {
			lock(_objLock) {
				WriteToSinks(lmOut);
				// Cleared only after every sink has seen the message, still under the lock.
				lmOut.Clear();
			}
		}

		internal void Write(LogCache logCacheOut, bool bClearMessages) {
			lock(_objLock) {
				foreach(LogMessage lmOut in logCacheOut.GetMessages(bClearMessages)) {
					WriteToSinks(lmOut);
					if(bClearMessages) { lmOut.Clear(); }
				}
			}
		}

		private void LogSink_Disposing(object sender, EventArgs e) {
			lock(_objLock) {
				_lstSinks.Remove((LogSink)sender);
			}
		}

		internal void WriteToSinks(LogMessage lmOut) {
			// Callers hold _objLock. Indexing instead of foreach means a removal during the loop,
			// such as a Disposing handler running on the same thread under the reentrant lock,
			// does not throw.
			for(int iLoop = 0; iLoop < _lstSinks.Count; iLoop += 1) {
				var lsCurrent	= _lstSinks[iLoop];
				var mtType		= lsCurrent.MatchMask(lmOut.Type);
				if(mtType != MessageType.None) {
					// ExtraInfo is passed through each matching sink in turn, so a later sink
					// receives what earlier sinks returned.
					lmOut.ExtraInfo	= lsCurrent.MakeExtraInfo(lmOut.ExtraInfo);
					try {
						// A sink that throws is ignored so the remaining sinks still get the
						// message.
						lsCurrent.WriteMessage(lmOut, mtType);
					} catch { }
				}
			}
		}

		private void UpdateSinkMaster() {
			_mtMasterFilter = MessageType.None;
			// Example: sinks with Error and Warning filters give Error | Warning.
			foreach(LogSink lsCurrent in _lstSinks) { _mtMasterFilter |= lsCurrent.Filter; }
		}

	} // LogSinkCollection
} // WelmeLio.Core.Logging.Components
