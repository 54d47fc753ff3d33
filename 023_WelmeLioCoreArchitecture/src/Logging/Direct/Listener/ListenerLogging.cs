using System;
using System.Diagnostics;
using System.Text;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Extentions;


namespace WelmeLio.Core.Architecture.Logging.Direct.Listener
{
	/// <summary>
	/// 	This is a tracing listener that redirects its output to the current
	///   application log output.
	/// </summary>
	public class ListenerLogging : TraceListener
	{
		#region Private and Protected Fields

		/// <summary>
		///   Text buffer that we use to accumulate output transactions.
		/// </summary>
		private readonly StringBuilder _sbBuffer = new StringBuilder();

		/// <summary>
		///   Category last set on this output sequence.  
		///   This is used while we're accumulating text into the text buffer.  We 
		///   record the LAST category set and use it in the WriteLine calls.
		/// </summary>
		private string _strLastCategory = String.Empty;

		#endregion

		public ListenerLogging()
		{
			// Indentation is not used here, so WriteIndent is never called by the base class.
			NeedIndent = false;
		}

		/// <summary>
		///   FALSE, so Trace takes its global lock around each call into the shared buffer.
		/// </summary>
		public override bool IsThreadSafe
		{
			get {
				return false;
			}
		}

		/// <summary>
		///   Output the text without a newline at the end.
		/// </summary>
		/// <param name="message"></param>
		public override void Write(string message)
		{
			// A plain Write clears any category set by an earlier write for the same line.
			_strLastCategory = String.Empty;
			_sbBuffer.Append(message);
		}

		/// <summary>
		///   Output the text with a category to a text writer and set CategorySet to true if the category is not null.
		/// </summary>
		public override void Write(string message, string category)
		{
			// Only the last category set before WriteLine is kept, as the field comment above
			// says.
			_strLastCategory = category;
			_sbBuffer.Append(message);
		}

		/// <summary>
		///   Output the text plus a newline at the end.
		/// </summary>
		public override void WriteLine(string message)
		{
			_sbBuffer.Append(message);
			// An empty WriteLine with nothing buffered sends nothing to the application log.
			if (_sbBuffer.Length > 0) {
				AppLog.Output.Write(_sbBuffer.ToString(), MessageType.DebugTrace);
				// Clears the buffer so the next message starts empty.
				_sbBuffer.Length = 0;
				_strLastCategory = String.Empty;
			}
		}

		/// <summary>
		///   Output the text plus a newline at the end with the given category.
		/// </summary>
		public override void WriteLine(string message, string category)
		{
			_sbBuffer.Append(message);
			if (_sbBuffer.Length > 0) {
				AppLog.Output.Write(_sbBuffer.ToString(), category, MessageType.DebugTrace);
				_sbBuffer.Length = 0;
				_strLastCategory = String.Empty;
			}
		}


		/// <summary>
		///   Gets called when a tracl event occurrs.
		///   We ignore this overload for our purposes.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
		{
			base.TraceEvent(eventCache, source, eventType, id, message);
		}

		/// <summary>
		///   Gets called when a tracl event occurrs.
		///   We ignore this overload for our purposes.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
		{
			base.TraceEvent(eventCache, source, eventType, id, format, args);
		}

		/// <summary>
		///   Gets called when a tracl event occurrs.
		///   We ignore this overload for our purposes.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
		{
			base.TraceEvent(eventCache, source, eventType, id);
		}


		/// <summary>
		///   Add our output listener to the current set of listeners.
		///   Tracing output will be duplicated to our output stream.
		/// </summary>
		/// <returns>The created and added listener is returned.</returns>
		public static ListenerLogging AddTraceListener()
		{
			ListenerLogging newListener = new ListenerLogging();
			Trace.Listeners.Add(newListener);
			return newListener;
		}

		/// <summary>
		///   Remove our listener from the current trace listener if it was 
		///   previously added.
		/// </summary>
		/// <param name="listener">Listener to remove.</param>
		public static void RemoveTraceListener(ListenerLogging listener)
		{
			if (listener == null) {
				return;
			}
			Trace.Listeners.Remove(listener);
		}

		/// <summary>
		///   This routine will clear all listeners from the Trace.Listeners collection.
		/// </summary>
		public static void ClearListeners()
		{
			// This removes every listener, including the default one and any added by other code,
			// not only this class's own.
			Trace.Listeners.Clear();
		}
	}
}
