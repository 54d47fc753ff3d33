/*
 * Routes System.Diagnostics.Trace output into a LogFile through an OutputFormater. Write calls
 * build up partial lines in the formatter, and only WriteLine passes the accumulated text to the
 * log file. The TraceListener indent level reaches the formatter through the WriteIndent override.
 * The static helpers add and remove instances in the process-wide Trace.Listeners collection.
 */
using System.Diagnostics;
using WelmeLio.Core.Logging.Components;

namespace WelmeLio.Core.Logging.TraceListeners
{
	public class ListenerLogFile : TraceListener
	{
		#region Constructors

		public ListenerLogFile( LogFile lfOutput )
		{
			_lfOutput		= lfOutput;
			NeedIndent		= true;
		}
		
		#endregion


		#region Members

		private readonly	LogFile				_lfOutput;

		/// <summary>
		/// Holds text from Write calls until a WriteLine completes the line.
		/// </summary>
		private				OutputFormater		_tfsFormater	= new OutputFormater();

		#endregion


		#region Properties

		/// <summary>
		/// This reports false, so Trace takes its global lock around each call into the
		/// unsynchronised formatter.
		/// </summary>
		public override bool IsThreadSafe
		{
			get { return false; }
		}

		#endregion


		#region Methods

		public override void Write( string message )
		{
			_tfsFormater.Write( message );
		}

		public override void Write( string message, string category )
		{
			_tfsFormater.Write( message, category );
		}

		public override void WriteLine( string message )
		{
			_tfsFormater.WriteLine( message );
			// Only a completed line pushes the formatter's text to the file; text from plain Write
			// calls waits until then.
			_lfOutput.Write( _tfsFormater );			
		}

		protected override void WriteIndent()
		{
			// Copies the listener's IndentLevel into the formatter instead of writing tabs
			// directly.
			_tfsFormater.IndentLevel = this.IndentLevel;
		}
		
		#endregion


		#region Static Helpers

		/// <summary>
		/// Keep the returned instance; RemoveListener needs it to detach from Trace.Listeners.
		/// </summary>
		public static ListenerLogFile AddListener( LogFile lfOutput )
		{
			ListenerLogFile
				tllfAdd;

			tllfAdd = new ListenerLogFile( lfOutput );
			Trace.Listeners.Add( tllfAdd );

			return tllfAdd;
		}

		public static void RemoveListener( ListenerLogFile tllfRemove )
		{
			Trace.Listeners.Remove( tllfRemove );
		}
		#endregion
	}
}
