/*
 * Forwards Trace output into the Logging pipeline as DebugTrace messages. Write calls append to a
 * private buffer. Each WriteLine adds its text and, if the buffer then holds anything, sends the
 * whole buffer to Logging.Write and empties it. The TraceEvent overrides defer to the base class,
 * whose header and message writes end up in these same Write and WriteLine methods. AddListener
 * and RemoveListener attach to and detach from the global Trace.Listeners.
 */
using System.Diagnostics;
using System.Text;
using WelmeLio.Core.Logging.Components;

namespace WelmeLio.Core.Logging.TraceListeners
{
	public class ListenerLogging : TraceListener
	{
		/// <summary>
		/// Gathers text from Write calls until a WriteLine sends it out.
		/// </summary>
		private readonly StringBuilder _sbBuffer = new StringBuilder();

		private	string	_strLastCategory = string.Empty;


		#region Constructors
		
		public ListenerLogging()
		{
			// No indentation is added to forwarded text.
			NeedIndent = false;
		}
		
		#endregion
		

		#region Properties

		/// <summary>
		/// This reports false, so Trace takes its global lock around each call into the shared
		/// buffer and category.
		/// </summary>
		public override bool IsThreadSafe
		{
			get { return false; }
		}

		#endregion


		#region Methods

		public override void Write( string message )
		{
			_strLastCategory = string.Empty;
			_sbBuffer.Append( message );
		}

		public override void Write( string message, string category )
		{
			_strLastCategory = category;
			_sbBuffer.Append( message );
		}

		public override void WriteLine( string message )
		{
			_sbBuffer.Append( message );

			// Empty lines are not forwarded: WriteLine("") on an empty buffer sends nothing, while
			// Write("a") followed by WriteLine("") sends "a".
			if ( _sbBuffer.Length > 0 )
			{
				Logging.Write( _sbBuffer.ToString(), MessageType.DebugTrace );
				// Resetting after each send keeps lines separate; this shared buffer is why
				// IsThreadSafe reports false.
				_sbBuffer.Length = 0;
				_strLastCategory = string.Empty;
			}
		}

		public override void WriteLine( string message, string category )
		{
			_sbBuffer.Append( message );

			if ( _sbBuffer.Length > 0 )
			{
				// Only this call's category is passed on, and any text buffered by earlier Write
				// calls goes out under it too.
				Logging.Write( _sbBuffer.ToString(), category, MessageType.DebugTrace );
				_sbBuffer.Length = 0;
				_strLastCategory = string.Empty;
			}
		}

		/// <summary>
		/// The base writes a source, type and id header through Write and then the message through
		/// WriteLine, so events reach Logging as one line.
		/// </summary>
		public override void TraceEvent( TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message )
		{
			base.TraceEvent( eventCache, source, eventType, id, message );
		}


		public override void TraceEvent( TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args )
		{
			base.TraceEvent( eventCache, source, eventType, id, format, args );
		}

		public override void TraceEvent( TraceEventCache eventCache, string source, TraceEventType eventType, int id )
		{
			base.TraceEvent( eventCache, source, eventType, id );
		}
		#endregion


		#region Static Helpers

		public static ListenerLogging AddListener( )
		{
			ListenerLogging
				tllfAdd;

			tllfAdd = new ListenerLogging();
			Trace.Listeners.Add( tllfAdd );

			return tllfAdd;
		}

		public static void RemoveListener( ListenerLogging tllfRemove )
		{
			Trace.Listeners.Remove( tllfRemove );
		}
		#endregion
	}
}
