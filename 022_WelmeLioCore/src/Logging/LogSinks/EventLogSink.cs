using System;
using System.Diagnostics;
using WelmeLio.Core.Logging.Components;
using WelmeLio.Core.Logging.Formater;

// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.Logging.LogSinks
{
	/// <summary>
	/// Writes each log message as one Windows event log entry, mapping the message's flags to an
	/// entry type.
	/// </summary>
	public class EventLogSink : LogSink
	{
		private readonly	TextFormaterVirtical	_tfvFormatter;
		private				EventLog				_eventLog;

		public EventLogSink( MessageType mtFilter, string strSourceName )
			: this( mtFilter, AdditionalInfo.All, "Application", strSourceName )
		{ }

		public EventLogSink( MessageType mtFilter, AdditionalInfo aiExtraInfo, string strSourceName )
			: this( mtFilter, aiExtraInfo, "Application", strSourceName )
		{ }

		public EventLogSink( MessageType mtFilter, string strLogName, string strSourceName )
			: this( mtFilter, AdditionalInfo.All, strLogName, strSourceName )
		{ }

		/// <summary>
		/// Creating an event source needs administrative rights, so this can throw when the source
		/// is not yet registered.
		/// </summary>
		public EventLogSink( MessageType mtFilter, AdditionalInfo aiExtraInfo, string strLogName, string strSourceName )
			: base( mtFilter, aiExtraInfo )
		{
			// Make sure we get the data we need
			NativeExtraInfo = AdditionalInfo.TimeStamp | AdditionalInfo.UserName | AdditionalInfo.ComputerName;

			// From the base class - manage any formatting requirements
			_tfvFormatter = new TextFormaterVirtical( this.ExtraInfoProcessor );

			// If the Source doesn't exist we'll need to create one
            if ( !EventLog.SourceExists( strSourceName ) )
			{
				// Create the source data, based on our passed data, and setup 
				var esData = new EventSourceCreationData( strSourceName, strLogName );

				// The source is bound to strLogName only when it is created here; if it already
				// exists, its registered log is kept.
				EventLog.CreateEventSource( esData );
			}

			// Create and configure our event log
			_eventLog			= new EventLog();
			_eventLog.Log		= strLogName;
			_eventLog.Source	= strSourceName;
			_eventLog.MachineName = Environment.MachineName;
		}

		/// <summary>
		/// The event log is closed once and the field set to null, so a repeated dispose does
		/// nothing.
		/// </summary>
		protected override void DisposeObject( bool bDisposing )
		{
			if ( _eventLog != null )
			{
				_eventLog.Close();
				_eventLog = null;
			}

			base.DisposeObject( bDisposing );
		}

		public override void WriteMessage( LogMessage lmMessage, MessageType mtOut )
		{
			// Information is the default, so a message with neither Warning nor Error set is
			// logged as Information.
			EventLogEntryType
				elteOut = EventLogEntryType.Information;

			// Map the output types our message is flagged with to Event Log.  We ignore informational as this is our base level.
			if ( ( mtOut & MessageType.Warning ) != 0 )
			{
				elteOut = EventLogEntryType.Warning;
			}
			// Error is tested after Warning, so a message flagged as both is written as an Error
			// entry.
			if ( ( mtOut & MessageType.Error ) != 0 )
			{
				elteOut = EventLogEntryType.Error;
			}

			// We use a vertical formatter so order of headers is maintained.
			_tfvFormatter.OpenMessage( lmMessage );
			_tfvFormatter.WriteLine( lmMessage );
			// Passing true closes the message so that GetBuffer returns the whole formatted entry.
			_tfvFormatter.CloseMessage( true );

			// Get our output and write it to the Event Log.
			_eventLog.WriteEntry( _tfvFormatter.GetBuffer(), elteOut );
		}
	}
}
