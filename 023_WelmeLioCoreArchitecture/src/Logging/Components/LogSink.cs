using System;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.Core.Architecture.Logging.Components
{
	/// <summary>
	/// Abstract base class for the output sink component of the logging library.
	/// </summary>
	public abstract class LogSink: IDisposable
	{
		private bool _bDisposed;
		private readonly MessageType _mtFilter;
		
		private readonly AdditionalInfo _aiExtraInfo;
		private readonly AdditionalInfoProcessor _aipProcessor = new AdditionalInfoProcessor();

		/// <summary>
		/// Occurs when the LogSink is about to be disposed.
		/// </summary>
		public event EventHandler Disposing;

		/// <summary>
		/// Constructor for the LogSink class.
		/// </summary>
		/// <param name="mtFilter">The message type filter for the LogSink.</param>
		protected LogSink(MessageType mtFilter)
		{
			_mtFilter = mtFilter;
		}

		/// <summary>
		/// Constructor for the LogSink class.
		/// </summary>
		/// <param name="mtFilter">The message type filter for the LogSink.</param>
		/// <param name="aiExtraInfo">The additional information to show.</param>
		protected LogSink(MessageType mtFilter, AdditionalInfo aiExtraInfo)
		{
			_mtFilter = mtFilter;
			// Bit 0x40 is always cleared from the sink's own extra-info set, so a sink can never
			// request it; a per-message request can still add it through MakeExtraInfo.
			_aiExtraInfo = aiExtraInfo & ~(AdditionalInfo)0x40;
		}

		void IDisposable.Dispose()
		{
			DisposeObject(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The DisposeObject method actually implements the disposal of the object, but it is separate from the Dispose method.
		/// </summary>
		protected virtual void DisposeObject(bool bDisposing)
		{
			// Disposing is raised only on the first call, but only the explicit Dispose path
			// suppresses finalization. If the object is finalized instead, handlers run on the
			// finalizer thread.
			if (_bDisposed == false)
			{
				if (Disposing != null)
					Disposing(this, EventArgs.Empty);
			}
			
			// Note that this is not thread safe.
			// Another thread could start disposing the object after the check.
			_bDisposed = true;
		}

		/// <summary>
		/// Gets value indicating whether this object has been disposed.
		/// </summary>
		protected bool Disposed
		{
			get { return _bDisposed; }
		}

		/// <summary>
		/// Check whether this object has been disposed, and throw an exception if it has.
		/// Call this from any properties and methods that shouldn't be called after
		/// disposal.
		/// </summary>
		protected void _CheckDisposed()
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().FullName);
		}
		
		/// <summary>
		/// The Destructor, typically called by the Garbage Collector.
		/// </summary>
		~LogSink() 
		{
			DisposeObject(false);
		}

		/// <summary>
		/// Gets the message type filter for this LogSink.
		/// </summary>
		public MessageType Filter
		{
			get { return _mtFilter; }
		}

		/// <summary>
		/// Gets the additional information shown by the LogSink.
		/// </summary>
		public AdditionalInfo ExtraInfo
		{
			get { return _aiExtraInfo; }
		}

		/// <summary>
		/// Gets the AdditionalInfoProcessor for the LogSink.
		/// </summary>
		protected AdditionalInfoProcessor ExtraInfoProcessor
		{
			get { return _aipProcessor; }
		}

		/// <summary>
		/// Gets the native format of the LogSink.
		/// </summary>
		protected virtual AdditionalInfo SinkNativeExtraInfo
		{
			get { return AdditionalInfo.None; }
		}

		/// <summary>
		/// Does the required processing to filter the message.
		/// </summary>
		/// <param name="mtTest">The message type to test.</param>
		/// <returns>The bitmask representing the valid matches.</returns>
		protected internal MessageType MatchMask(MessageType mtTest)
		{
			// A result of None means the sink takes nothing from this message; any other value is
			// the subset it should output.
			return _mtFilter & mtTest;
		}

		/// <summary>
		/// Determines any additional information that should be output with the message.
		/// </summary>
		/// <param name="aiExtraInfo">The additional information to output with the message.</param>
		/// <returns>The bitmask representing the additional information.</returns>
		protected internal AdditionalInfo MakeExtraInfo(AdditionalInfo aiExtraInfo)
		{
			// The sink's own set is joined with the message's request, and then anything the sink
			// already writes natively is removed. For example, {A} | {B} with native {B} gives
			// {A}.
			return (_aiExtraInfo | aiExtraInfo) & ~SinkNativeExtraInfo;
		}
		
		/// <summary>
		/// Write the specified message to the sink.
		/// </summary>
		/// <param name="lmMessage">The message to write.</param>
		/// <param name="mtOut">The message types to output.</param>
		public abstract void WriteMessage(LogMessage lmMessage, MessageType mtOut);
	}
}
