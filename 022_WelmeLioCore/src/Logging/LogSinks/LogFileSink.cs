/*
 * Writes log messages to a LogFile. Each message goes through a horizontal text formatter built on
 * the base class's ExtraInfoProcessor, and the formatter is then handed to LogFile.Write.
 * Constructors that receive a LogFile use it without owning it. Constructors that take a
 * directory, a stub or nothing create their own LogFile and close it on dispose. Constructors
 * without AdditionalInfo call only the base's filter constructor.
 */
using WelmeLio.Core.Logging.Components;
using WelmeLio.Core.Logging.Formater;


// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.Logging.LogSinks
{
	public class LogFileSink : LogSink
	{
		private readonly	TextFormaterHorizontal	_tfhFormatter;
		private				LogFile					_lfOutput;
		/// <summary>
		/// True only when this sink created the LogFile; it decides whether disposal closes the
		/// file.
		/// </summary>
		private				bool					_bOwnLog;

		/// <summary>
		/// The caller keeps ownership of lfOutput, so disposing this sink leaves it open.
		/// </summary>
		public LogFileSink( MessageType mtFilter, LogFile lfOutput )
			: base( mtFilter )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= lfOutput;
		}

		public LogFileSink( MessageType mtFilter, AdditionalInfo aiExtraInfo, LogFile lfOutput )
			: base( mtFilter, aiExtraInfo )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= lfOutput;
		}

		public LogFileSink( MessageType mtFilter, string strDirectory, string strStub )
			: base( mtFilter )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= new LogFile( strDirectory, strStub );
			_bOwnLog		= true;
		}

		public LogFileSink( MessageType mtFilter, string strDirectory )
			: base( mtFilter )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= new LogFile( strDirectory );
			_bOwnLog		= true;
		}

		public LogFileSink( MessageType mtFilter )
			: base( mtFilter )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= new LogFile();
			_bOwnLog		= true;
		}

		public LogFileSink( MessageType mtFilter, AdditionalInfo aiExtraInfo, string strDirectory, string strStub )
			: base( mtFilter, aiExtraInfo )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= new LogFile( strDirectory, strStub );
			_bOwnLog		= true;
		}

		public LogFileSink( MessageType mtFilter, AdditionalInfo aiExtraInfo, string strDirectory )
			: base( mtFilter, aiExtraInfo )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= new LogFile( strDirectory );
			_bOwnLog		= true;
		}

		public LogFileSink( MessageType mtFilter, AdditionalInfo aiExtraInfo )
			: base( mtFilter, aiExtraInfo )
		{
			_tfhFormatter	= new TextFormaterHorizontal( ExtraInfoProcessor );
			_lfOutput		= new LogFile();
			_bOwnLog		= true;
		}




		/// <summary>
		/// A shared file is only released, while an owned file is closed first; either way the
		/// reference is cleared, so WriteMessage must not run after disposal.
		/// </summary>
		protected override void DisposeObject( bool bDisposing )
		{
			if ( _lfOutput != null )
			{
				if ( _bOwnLog )
				{
					_lfOutput.Close();
				}

				_lfOutput	= null;
				_bOwnLog	= false;
			}

			// From the base class
			base.DisposeObject( bDisposing );
		}

		/// <summary>
		/// OpenMessage, WriteLine and CloseMessage must run in this order so the formatter holds
		/// one complete entry before the file reads it.
		/// </summary>
		public override void WriteMessage( LogMessage lmMessage, MessageType mtOut )
		{
			_tfhFormatter.OpenMessage( lmMessage );
			_tfhFormatter.WriteLine( lmMessage );
			_tfhFormatter.CloseMessage( true );

			_lfOutput.Write( _tfhFormatter );
		}
	}
}
