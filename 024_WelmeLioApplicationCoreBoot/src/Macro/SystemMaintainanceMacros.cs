/*
 * Moves the app data and user data folders from a path holding the old company name to the path
 * holding the current one. This runs only when an exe path is set and the system counts as
 * installed. For each location, the source path is made by substituting the old name into the
 * current path. If that source exists, the target is created, the source is copied in with log,
 * htm* and jpg files rejected and overwriting turned off, and the source tree is deleted.
 */
using System;
using System.IO;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.Boot.Macro
	{
	public static class SystemMaintainanceMacros
		{
		private const String OLD_COMPANY_NAME = "WelmeLio Apps";
		/// <summary>
		/// Handles the migration of the old company name with the new in the
		/// LocalAppData and LocalUserData paths but only for the installed system.
		/// </summary>
		public static void MigrateCompanyName ( IAppEnvironmentService environmentService )
			{
			if ( String.IsNullOrEmpty( environmentService.ExePath ) == true )
				{
				return;
				}
			if ( environmentService.IsInstalledSystem() == false )
				{
				return;
				}
			
			String strSource, strTarget;
			DirectoryOperator copyDir = new DirectoryOperator();

			copyDir.AcceptFilter.Add( "*" );
			copyDir.RejectFilter.Add( "*.log" );
			copyDir.RejectFilter.Add( "*.htm*" );
			copyDir.RejectFilter.Add( "*.jpg" );
			copyDir.OverWrite = false;

			try
				{
				strTarget = environmentService.AppDataPath;
				strSource = strTarget.Replace( environmentService.GetCompanyPathName(), OLD_COMPANY_NAME );

				if ( Directory.Exists( strSource ) == true )
					{
					Directory.CreateDirectory( strTarget );
					copyDir.CopyDirectory( strSource, strTarget );
					Directory.Delete( strSource, true );
					}
				}
			catch ( Exception eX )
				{
				AppLog.Output.WriteError( "Moving app data'", "Company Name", eX );
				}
			// Each location has its own try, so a failure with app data is logged and user data is
			// still handled.
			try
				{
				strTarget = environmentService.UserDataPath;
				strSource = strTarget.Replace( environmentService.GetCompanyPathName(), OLD_COMPANY_NAME );

				if ( Directory.Exists( strSource ) == true )
					{
					Directory.CreateDirectory( strTarget );
					copyDir.CopyDirectory( strSource, strTarget );
					Directory.Delete( strSource, true );
					}
				}
			catch ( Exception eX )
				{
				AppLog.Output.WriteError( "Moving user data'", "Company Name", eX );
				}
			}
		}
	}
