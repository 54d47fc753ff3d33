/*
 * Routes mediator messages to modal dialogs and external actions for a WPF application, and
 * chooses where its data folders live. Each handler finds the view manager or another service
 * through ApplicationInstance.Current.Services and shows a dialog. It then writes the outcome
 * (Success, and sometimes a License or Token) onto the message object, so whoever holds that
 * message can read it. The new-version and open-with handlers open nothing themselves; they send a
 * MsgOpenLink through the same mediator. The three path overrides share one rule: use the base
 * path for a portable run that is not an installed system, otherwise build a company and product
 * folder under a Windows special folder.
 */
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Areas.About;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue;
using WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using IAppExternalProductService = WelmeLio.ApplicationCore.WPF.Interfaces.IAppExternalProductService;
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.ApplicationCore.WPF.Services;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.View;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.ApplicationCore.Boot.Model;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages;
using CheckNetworkV = WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;

namespace WelmeLio.ApplicationCore.WPF.Services {
	public class AppEnvironmentInteractiveService : AppEnvironmentService {
		/// <summary>
		/// Registration happens in the constructor, so creating an instance is enough for these
		/// nine message types to reach it.
		/// </summary>
		public AppEnvironmentInteractiveService() {
			ApplicationInstance.Current.Mediator.Register<MsgShowAbout>(this, Handler_ShowAbout);
			ApplicationInstance.Current.Mediator.Register<MsgShowLicenseIssue>(this, Handler_ShowLicenseIssue);
			ApplicationInstance.Current.Mediator.Register<MsgShowManageLicenses>(this, Handler_ShowManageLicenses);
			ApplicationInstance.Current.Mediator.Register<MsgShowAddLicense>(this, Handler_ShowAddLicense);
			ApplicationInstance.Current.Mediator.Register<MsgShowCheckVersion>(this, Handler_ShowCheckVersion);
			ApplicationInstance.Current.Mediator.Register<MsgShowCheckLicense>(this, Handler_ShowCheckLicense);
			ApplicationInstance.Current.Mediator.Register<MsgShowCheckNetwork>(this, Handler_ShowCheckNetwork);
			ApplicationInstance.Current.Mediator.Register<MsgNewVersion>(this, Handler_NewVersion);
			ApplicationInstance.Current.Mediator.Register<MsgOpenWithProduct>(this, Handler_OpenWithProduct);
		}

		/// <summary>
		/// The as cast passes the sender as the parent view model when it is a BaseViewModel and as
		/// null otherwise. Success becomes true only when the dialog reports true, so false and
		/// null both count as failure. Every handler here returns true on all paths.
		/// </summary>
		private bool Handler_ShowAbout(object sender, MsgShowAbout showAbout) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
			showAbout.Success = viewManager.ShowViewInline<DialogAboutViewModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel) == true;
			return true;
		}

		private bool Handler_ShowLicenseIssue(object sender, MsgShowLicenseIssue showLicenseIssue) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
			showLicenseIssue.Success = viewManager.ShowViewInline<DialogLicenseIssueViewModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel) == true;
			return true;
		}

		private bool Handler_ShowManageLicenses(object sender, MsgShowManageLicenses showManageLicenses) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
			showManageLicenses.Success = viewManager.ShowViewInline<DialogLicenseManageModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel) == true;
			return true;
		}

		private bool Handler_ShowAddLicense(object sender, MsgShowAddLicense showAddLicense) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
			// The overload with an out parameter returns the dialog's model. Its License is copied
			// onto the message only when Success is true, so a cancelled entry leaves License
			// untouched.
			showAddLicense.Success = viewManager.ShowViewInline<DialogLicenseEnterModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel, out DialogLicenseEnterModel licenseModel);
			if (showAddLicense.Success == true) {
				showAddLicense.License = licenseModel.License;
			}
			return true;
		}

		private bool Handler_ShowCheckVersion(object sender, MsgShowCheckVersion showCheckVersion) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
			showCheckVersion.Success = viewManager.ShowViewInline<DialogCheckVersionModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel) == true;
			return true;
		}

		private bool Handler_ShowCheckLicense(object sender, MsgShowCheckLicense showCheckLicense) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();

			// The callback copies ManualStart from the message onto the dialog model handed to it.
			// The dialog's Token is copied back only on success.
			showCheckLicense.Success = viewManager.ShowViewInline<DialogCheckLicenseModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel,
				(DialogCheckLicenseModel view) => {
					view.ManualStart = showCheckLicense.ManualStart;
				},
				out DialogCheckLicenseModel licenseModel);
			if (showCheckLicense.Success == true) {
				showCheckLicense.Token = licenseModel.Token;
			}
			return true;
		}

		private bool Handler_ShowCheckNetwork(object sender, MsgShowCheckNetwork showCheckNetwork) {
			var viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();

			// Follows the license-check pattern, with ManualStart forwarded through the callback,
			// but only Success is written back onto the message.
			showCheckNetwork.Success = viewManager.ShowViewInline<CheckNetworkV.DialogCheckNetworkModel>(sender as Core.MVVM.EntityRelationship.Implimentation.BaseViewModel,
				(CheckNetworkV.DialogCheckNetworkModel view) => {
					view.ManualStart = showCheckNetwork.ManualStart;
				},
				out CheckNetworkV.DialogCheckNetworkModel dialogCheckNetwork);
			return true;
		}

		/// <summary>
		/// Shows a modal yes/no prompt owned by the main window. Only on a true result is the link
		/// code "download" translated by the license service, and a null or empty translation means
		/// no MsgOpenLink is sent.
		/// </summary>
		private bool Handler_NewVersion(object sender, MsgNewVersion newVersion) {
			var dialogConfirm = new DialogConfirmActionSingle();

			dialogConfirm.Title = "Application Notification";
			dialogConfirm.ViewModel.Message = $"A new version ({newVersion.Version}) of {ProductName} is available. Would you like to download it?";
			dialogConfirm.Owner = Application.Current.MainWindow;

			if (dialogConfirm.ShowDialog() == true) {
				var linkUrl = ApplicationInstance.Current.Services.Locate<IAppLicenseService>().TranslateLinkCode("download");
				if (!string.IsNullOrEmpty(linkUrl)) {
					ApplicationInstance.Current.Mediator.SendOne<MsgOpenLink>(this, new MsgOpenLink(linkUrl));
				}
			}

			return true;
		}

		/// <summary>
		/// Does nothing when no IAppExternalProductService is registered or it does not know the
		/// product code. An installed product gets the file handed to its executable; otherwise the
		/// user is offered a download link.
		/// </summary>
		private bool Handler_OpenWithProduct(object sender, MsgOpenWithProduct openWith) {
			var productService = ApplicationInstance.Current.Services.Locate<IAppExternalProductService>();
			var productInfo = productService?.GetProduct(openWith.ProductCode);

			if (productInfo != null) {
				if (productInfo.IsInstalled) {
					var startInfo = new ProcessStartInfo();
					string fileName = $"\"{openWith.FileName}\"";
					try {
						startInfo.FileName = productInfo.ExePath;
						startInfo.Arguments = fileName;
						Process.Start(startInfo);
					} catch (Exception ex) {
						AppLog.Output.WriteError($"Showing '{openWith.FileName}'", ex);
					}
				} else {
					var dialogConfirm = new DialogConfirmActionSingle();

					dialogConfirm.Title = "Application Notification";
					dialogConfirm.ViewModel.Message = $"'{productInfo.Name}' has not been installed. Would you like to download it?";
					dialogConfirm.Owner = Application.Current.MainWindow;

					if (dialogConfirm.ShowDialog() == true) {
						// The null-conditional chain yields null when the license service or its
						// primary license is missing, and the empty check below handles that the
						// same as an empty link.
						var linkUrl = ApplicationInstance.Current.Services.Locate<IAppLicenseService>()?.PrimaryLicense?.MakeProductLink(productInfo.Code, "download");
						if (!string.IsNullOrEmpty(linkUrl)) {
							ApplicationInstance.Current.Mediator.SendOne<MsgOpenLink>(this, new MsgOpenLink(linkUrl));
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Installed runs use the machine-wide CommonApplicationData folder. For example, with
		/// company path name Co and cleaned product name App, this returns
		/// &lt;CommonApplicationData&gt;\Co\App.
		/// </summary>
		protected override string InitialiseAppDataPath() {
			var appProduct = ApplicationInstance.Current.Services.Locate<IAppProductService>();

			if (appProduct.AllowPortable && !IsInstalledSystem()) {
				return base.InitialiseAppDataPath();
			}

			var companyPathName = GetCompanyPathName();
			var productName = CleanNameForPath(ProductName);

			return $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}{ Path.DirectorySeparatorChar}{companyPathName}{ Path.DirectorySeparatorChar}{productName}";
		}

		/// <summary>
		/// Applies the same rule as InitialiseAppDataPath, but installed runs land under the
		/// per-user roaming ApplicationData folder.
		/// </summary>
		protected override string InitialiseUserDataPath() {
			var appProduct = ApplicationInstance.Current.Services.Locate<IAppProductService>();

			if (appProduct.AllowPortable && !IsInstalledSystem()) {
				return base.InitialiseUserDataPath();
			}

			var companyPathName = GetCompanyPathName();
			var productName = CleanNameForPath(ProductName);

			return $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}{ Path.DirectorySeparatorChar}{companyPathName}{ Path.DirectorySeparatorChar}{productName}";
		}

		/// <summary>
		/// Applies the same rule, under the per-user LocalApplicationData folder with an extra
		/// _Working level, e.g. &lt;LocalApplicationData&gt;\Co\App\_Working.
		/// </summary>
		protected override string InitialiseTempDataPath() {
			var appProduct = ApplicationInstance.Current.Services.Locate<IAppProductService>();

			if (appProduct.AllowPortable && !IsInstalledSystem()) {
				return base.InitialiseTempDataPath();
			}

			var companyPathName = GetCompanyPathName();
			var productName = CleanNameForPath(ProductName);

			return $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}{ Path.DirectorySeparatorChar}{companyPathName}{ Path.DirectorySeparatorChar}{productName}{ Path.DirectorySeparatorChar}_Working";
		}
	}
}
