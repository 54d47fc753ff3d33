/*
 * Provides desktop behaviour for the application environment: window titles that show document and
 * licence state, per-machine and per-user data folders, and modal dialogs opened in answer to
 * messages. The constructor subscribes the five message handlers, so dialogs can only appear once
 * an instance exists. Each handler blocks in ShowDialog and then returns true.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.About;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion;
using WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense;
using WelmeLio.ApplicationCore.WPF.Messages;
using static WelmeLio.Core.Architecture.Mediator;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.View;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Services {
	/// <summary>
	/// Desktop application environment provider.
	/// </summary>
	public class AppEnvironmentDesktopService:AppEnvironmentService {
		public AppEnvironmentDesktopService() {
			Messenger.Register<MsgShowAbout>( this, Handler_ShowAbout );
			Messenger.Register<MsgShowLicenseIssue>( this, Handler_ShowLicenseIssue );
			Messenger.Register<MsgShowManageLicenses>( this, Handler_ShowManageLicenses );
			Messenger.Register<MsgShowCheckVersion>( this, Handler_ShowCheckVersion );
			Messenger.Register<MsgNewVersion>( this, Handler_NewVersion );
		}

		/// <summary>
		/// Deliver an application title for a desktop application.
		/// </summary>
		/// <param name="strDocumentName">Current document name.</param>
		/// <param name="bDirty">Is the document currently dirty or not.</param>
		/// <returns>Application title along with any extra information.</returns>
		public string MakeApplicationTitle( string strDocumentName, bool bDirty ) {
			return MakeApplicationTitle( ProductName, strDocumentName, bDirty );
		}

		/// <summary>
		/// Deliver an application title for a desktop application.
		/// </summary>
		/// <param name="strWindowTitle">Window title.</param>
		/// <param name="strDocumentName">Current document name.</param>
		/// <param name="bDirty">Is the document currently dirty or not.</param>
		/// <returns>Application title along with any extra information.</returns>
		public string MakeApplicationTitle( string strWindowTitle, string strDocumentName, bool bDirty ) {
			var sbTitle = new StringBuilder();

			// The licence service is looked up on every call and is assumed to be registered,
			// since PrimaryLicense is read without a null check.
			var evs = Service.Locator.Locate<IAppLicenseService>();
			License l = evs.PrimaryLicense;
			// An empty or null document name leaves out the whole leading part, including the
			// asterisk and the separator.
			if ( !string.IsNullOrEmpty( strDocumentName ) ) {
				sbTitle.Append( strDocumentName );
				if ( bDirty ) {
					sbTitle.Append( "*" );
				}
				sbTitle.Append( " - " );
			}
			sbTitle.Append( strWindowTitle );
			sbTitle.Append( " - " );

			// Example: document Report, dirty, window title Editor and no primary licence give
			// "Report* - Editor - EVALUATION"; with a licence whose Licensee is empty, the title
			// ends in "licensed to " followed by the Owner.
			if ( l == null ) {
				sbTitle.Append( "EVALUATION" );
			} else {
				sbTitle.Append( "licensed to " );
				sbTitle.Append( string.IsNullOrEmpty( l.Licensee ) ? l.Owner : l.Licensee );
			}
			return sbTitle.ToString();
		}

		/// <summary>
		/// If ResolveOwner finds no Window, the dialog is shown with no owner.
		/// </summary>
		private bool Handler_ShowAbout( object sender, MsgShowAbout showAbout ) {
			var d = new DialogAbout { Owner = ResolveOwner( sender ) };
			d.ShowDialog();
			return true;
		}

		private bool Handler_ShowLicenseIssue( object sender, MsgShowLicenseIssue showLicenseIssue ) {
			var d = new DialogLicenseIssue { Owner = ResolveOwner( sender ) };
			d.ShowDialog();
			return true;
		}

		private bool Handler_ShowManageLicenses( object sender, MsgShowManageLicenses showManageLicenses ) {
			var d = new DialogLicenseManage { Owner = ResolveOwner( sender ) };
			d.ShowDialog();
			return true;
		}

		private bool Handler_ShowCheckVersion( object sender, MsgShowCheckVersion showCheckVersion ) {
			var d = new DialogCheckVersion { Owner = ResolveOwner( sender ) };
			d.ShowDialog();
			return true;
		}

		private bool Handler_NewVersion( object sender, MsgNewVersion newVersion ) {
			// This prompt is owned by the main window instead of the sender, and its text includes
			// the version carried by the message and the product name.
			var d = new DialogConfirmActionSingle { Title = "Application Notification", ViewModel = { Message = "A new version (" + newVersion.Version + ") of " + ProductName + " is available. Would you like to download it?" }, Owner = Application.Current.MainWindow };

			bool? b = d.ShowDialog();
			// A null or false result from ShowDialog counts as declined; only an explicit true
			// goes on to look up the download link.
			if ( b ?? false ) {
				var evs = Service.Locator.Locate<IAppLicenseService>();
				string strDownloadLocation = evs.TranslateLinkCode( "download" );
				// When "download" translates to no link, nothing is opened and the prompt simply
				// closes.
				if ( !string.IsNullOrEmpty( strDownloadLocation ) ) {
					Messenger.SendOne( this, new MsgOpenLink( strDownloadLocation ) );
				}
			}
			return true;
		}

		/// <summary>
		/// Deliver the path of the common application data directory.
		/// </summary>
		/// <returns>Path of the common application data directory.</returns>
		protected override string InitialiseAppDataPath() {
			string strCompanyName = CleanNameForPath( CompanyName );
			string strProductName = CleanNameForPath( ProductName );

			// Joins the common application data folder, the cleaned company name and the cleaned
			// product name with the platform separator, giving one folder shared by every user on
			// the machine.
			return Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + Path.DirectorySeparatorChar + strCompanyName + Path.DirectorySeparatorChar + strProductName;
		}

		/// <summary>
		/// Deliver the path of the application user data directory.
		/// </summary>
		/// <returns>Path of the application user data directory.</returns>
		protected override string InitialiseUserDataPath() {
			string strCompanyName = CleanNameForPath( CompanyName );
			string strProductName = CleanNameForPath( ProductName );

			// Uses the same layout as the common path but starts from the current user's
			// ApplicationData folder, so each user gets a separate directory.
			return Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + Path.DirectorySeparatorChar + strCompanyName + Path.DirectorySeparatorChar + strProductName;
		}

		/// <summary>
		/// Returns null when the sender is not a BaseViewModel or when no
		/// IViewModelRegisteryService is located. Otherwise the result is whatever the registry's
		/// FindModelsView returns for that view model.
		/// </summary>
		private Window ResolveOwner( object objViewModel ) {
			var vm = objViewModel as BaseViewModel;
			if ( vm != null ) {
				var r = Service.Locator.Locate<IViewModelRegisteryService>();
				if ( r != null ) {
					return r.FindModelsView<Window>( vm );
				}
			}
			return null;
		}
	}
}
