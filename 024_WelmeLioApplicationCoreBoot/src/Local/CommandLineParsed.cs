/*
 * Splits an array of command-line arguments into ordered plain entries and named options with
 * values. The constructor passes each argument separately through one CommandLineParser, files
 * every pair by whether its key is empty, and then freezes the entry list as a read-only view.
 * Option names match without regard to case. A missing option gives an empty string or the
 * caller's default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace WelmeLio.ApplicationCore.Boot.Local
	{
	public class CommandLineParsed
		{
		private readonly ReadOnlyCollection<String>		_rolistEntries;
		private readonly List<String>					_listEntries = new List<String>();
		private readonly Dictionary<String,String>		_dictOptions = new Dictionary<String,String>( StringComparer.InvariantCultureIgnoreCase );

		public CommandLineParsed ( String[] astrArgs )
			{
			ProcessArgs( astrArgs );

			_rolistEntries = _listEntries.AsReadOnly();
			}

		public ReadOnlyCollection<String> Entries
			{
			get
				{
				return _rolistEntries;
				}
			}

		public Int32 OptionCount
			{
			get
				{
				return _dictOptions.Count;
				}
			}

		public Boolean HasOption ( String strOptionName )
			{
			return _dictOptions.ContainsKey( strOptionName );
			}

		public String GetOptionValue ( String strOptionName )
			{
			String
				strValue;

			if ( _dictOptions.TryGetValue( strOptionName, out strValue ) )
				{
				return strValue;
				}
			return String.Empty;
			}

		public T GetOptionValue<T> ( String strOptionName, T tDefault )
			{
			try
				{
				String
					strValue;

				if ( _dictOptions.TryGetValue( strOptionName, out strValue ) )
					{
					// Convert.ChangeType parses the stored text. If that fails, for example "abc"
					// asked for as Int32, the catch swallows the error and the default is
					// returned, just as for an absent option.
					return ( T ) Convert.ChangeType( strValue, typeof( T ) );
					}
				}
			catch
				{
				// Default
				}
			return tDefault;
			}

		public IEnumerable<KeyValuePair<String,String>> AllOptions ()
			{
			return _dictOptions;
			}

		private void ProcessArgs ( String[] astrArgs )
			{
			if ( astrArgs.Length == 0 )
				{
				return;
				}
			CommandLineParser
				cmdProc;
			Int32
				intIndex;
			String
				strMainModule;

			cmdProc = new CommandLineParser();
			intIndex = 0;
			// Need to skip the first parameter. Confirm that it is the
			// actual executable if there are more than 1 element
			strMainModule = Process.GetCurrentProcess().MainModule?.FileName;
			if ( String.IsNullOrEmpty( strMainModule  ) == false )
				{
				// Only the first argument is tested, and it is skipped only when it equals the
				// running module's file path, ignoring case. An array that already leaves out the
				// executable keeps its first item.
				if ( String.Equals( strMainModule, astrArgs[ 0 ], StringComparison.CurrentCultureIgnoreCase ) == true )
					{
						intIndex ++;
					}
				}

			cmdProc.AllowSpace = true;

			for ( ; intIndex < astrArgs.Length; intIndex++ )
				{
				foreach ( KeyValuePair<String,String> kvItem in cmdProc.ProcessString( astrArgs[ intIndex ] ) )
					{
					if ( String.IsNullOrEmpty( kvItem.Key ) == true )
						{
						if ( kvItem.Value != "^" )
							{
							_listEntries.Add( kvItem.Value );
							}
						}
					else
						{
						// The indexer overwrites, so "/a:1" followed by "/a:2" leaves A set to 2.
						_dictOptions[ kvItem.Key ] = kvItem.Value;
						}
					}
				}
			}
		}
	}
