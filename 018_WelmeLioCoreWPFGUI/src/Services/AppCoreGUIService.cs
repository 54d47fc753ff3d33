/*
 * Serves GUI requests sent as mediator messages: each handler either shows a modal dialog
 * (confirmation, message, file, folder, link, font, color) or starts a shell process, then writes
 * the outcome back onto the message object for the sender to read. The constructor registers every
 * handler and Dispose unregisters the instance, so handlers stay live until Dispose. Dialog owners
 * come from the sending view model through ResolveOwner, which relies on the lazily located view
 * manager. OpenDocument uses the same view manager to reuse a container that holds or can open a
 * file, or else show a new view.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.MVVM.EntityRelationship.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.View;
using WelmeLio.Core.WPFGUI.Areas.ChooseColor;
using WelmeLio.Core.WPFGUI.Areas.ChooseFont;
using WelmeLio.Core.WPFGUI.Areas.OpenLink.Messages;
using WelmeLio.Core.WPFGUI.Areas.OpenLink.View;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.WPFGUI.Services.Contract;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.Core.WPFGUI.Services
{
	public class AppCoreGUIService : IAppCoreGUIService, IDisposable
	{
		/// <summary>
		/// Cached view manager; left null until the ViewManager property first reads it.
		/// </summary>
		private IViewManagerService _viewManager;

		public AppCoreGUIService()
		{
			// Each handler receives the sender given to the mediator, and ResolveOwner treats that
			// sender as the requesting view model.
			ApplicationInstance.Current.Mediator.Register<MsgActionConfirmMultiple>(this, Handler_ActionConfirmMultiple);
			ApplicationInstance.Current.Mediator.Register<MsgActionConfirmSingle>(this, Handler_ActionConfirmSingle);
			ApplicationInstance.Current.Mediator.Register<MsgShowMessage>(this, Handler_ActionShowMessage);
			ApplicationInstance.Current.Mediator.Register<MsgShowOpenFile>(this, Handler_ShowOpenFile);
			ApplicationInstance.Current.Mediator.Register<MsgShowSaveFile>(this, Handler_ShowSaveFile);
			ApplicationInstance.Current.Mediator.Register<MsgShowOpenLink>(this, Handler_ShowOpenLink);
			ApplicationInstance.Current.Mediator.Register<MsgShowOpenFolder>(this, Handler_ShowOpenFolder);
			ApplicationInstance.Current.Mediator.Register<MsgShowChooseFont>(this, Handler_ShowChooseFont);
			ApplicationInstance.Current.Mediator.Register<MsgShowChooseColor>(this, Handler_ShowChooseColor);
			ApplicationInstance.Current.Mediator.Register<MsgShowFile>(this, Handler_ShowFile);
			ApplicationInstance.Current.Mediator.Register<MsgOpenFolder>(this, Handler_OpenFolder);
			ApplicationInstance.Current.Mediator.Register<MsgOpenLink>(this, Handler_OpenLink);
		}
		void IDisposable.Dispose()
		{
			// Removes every registration made for this instance in the constructor.
			ApplicationInstance.Current.Mediator.UnRegister(this);
		}

		private IViewManagerService ViewManager
		{
			get
			{
				if (_viewManager == null)
				{
					// If Locate returns null the field stays null, so the lookup runs again on the
					// next access.
					_viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
				}
				return _viewManager;
			}
		}

		/// <summary>
		/// Returns false when an existing window is activated and true only when a new TViewModel
		/// view is shown. If a container is found but has no window, the file is still opened in a
		/// new view.
		/// </summary>
		public bool OpenDocument<TViewModel>(string strFileName)
			where TViewModel : BaseViewModel, IDocumentContainer
		{
			IDocumentContainer viewModel = null;
			IDocumentContainer containerOpen = null;
			// A container that already holds the file is taken; failing that, the first container
			// that can open it is asked to open it.
			foreach (IDocumentContainer documentContainer in ViewManager.IterateViewModels<IDocumentContainer>())
			{
				if (documentContainer.HasDocument(strFileName))
				{
					viewModel = documentContainer;
					break;
				}
				else if (containerOpen == null && documentContainer.CanOpenDocument(strFileName))
				{
					containerOpen = documentContainer;
				}
			}
			if (viewModel == null && containerOpen != null)
			{
				containerOpen.OpenDocument(strFileName);
				viewModel = containerOpen;
			}
			if (viewModel != null)
			{
				Window windowViewModel = ViewManager.FindModelsView<Window>(viewModel);
				if (windowViewModel != null)
				{
					windowViewModel.Activate();
					return false;
				}
			}
			// The delegate runs against the newly created model and opens the file there; a null
			// result from ShowView gives false.
			return ViewManager.ShowView<TViewModel>(null, delegate (TViewModel model)
			{
				model.OpenDocument(strFileName);
			}) != null;
		}

		#region MessageBox

		/// <summary>
		/// Proceed is true only when ShowDialog returns true, and a null result counts as false.
		/// Cancelled comes separately from the view model, so the sender can tell a cancel apart
		/// from a decline. Always returns true.
		/// </summary>
		private bool Handler_ActionConfirmMultiple(object sender, MsgActionConfirmMultiple actionConfirm)
		{
			DialogConfirmActionMulti dialogConfirm = new DialogConfirmActionMulti();
			// The dialog's own title stays in place when the message has no Name.
			if (!string.IsNullOrEmpty(actionConfirm.Name))
			{
				dialogConfirm.Title = actionConfirm.Name;
			}
			dialogConfirm.ViewModel.IconType = actionConfirm.IconType;
			dialogConfirm.ViewModel.Message = actionConfirm.Message;
			dialogConfirm.ViewModel.ActionItems = actionConfirm.Items;
			dialogConfirm.ViewModel.ShowCancel = actionConfirm.ShowCancel;
			dialogConfirm.Owner = ResolveOwner(sender);
			actionConfirm.Proceed = dialogConfirm.ShowDialog().GetValueOrDefault(false);
			actionConfirm.Cancelled = dialogConfirm.ViewModel.Cancelled;
			return true;
		}
		private bool Handler_ActionConfirmSingle(object sender, MsgActionConfirmSingle actionConfirm)
		{
			DialogConfirmActionSingle dialogConfirm = new DialogConfirmActionSingle();
			if (!string.IsNullOrEmpty(actionConfirm.Name))
			{
				dialogConfirm.Title = actionConfirm.Name;
			}
			dialogConfirm.ViewModel.IconType = actionConfirm.IconType;
			dialogConfirm.ViewModel.Message = actionConfirm.Message;
			dialogConfirm.ViewModel.ShowCancel = actionConfirm.ShowCancel;
			dialogConfirm.Owner = ResolveOwner(sender);
			actionConfirm.Proceed = dialogConfirm.ShowDialog().GetValueOrDefault(false);
			actionConfirm.Cancelled = dialogConfirm.ViewModel.Cancelled;
			return true;
		}
		/// <summary>
		/// The dialog is only informational, so nothing is written back to the message.
		/// </summary>
		private bool Handler_ActionShowMessage(object sender, MsgShowMessage showMessage)
		{
			DialogShowMessage dialogConfirm = new DialogShowMessage();
			if (!string.IsNullOrEmpty(showMessage.Name))
			{
				dialogConfirm.Title = showMessage.Name;
			}
			dialogConfirm.ViewModel.IconType = showMessage.IconType;
			dialogConfirm.ViewModel.Message = showMessage.Message;
			dialogConfirm.Owner = ResolveOwner(sender);
			dialogConfirm.ShowDialog();
			return true;
		}
		#endregion
		#region File Dialogs
		/// <summary>
		/// Copies every option from the message onto the dialog, then clears the outputs so that a
		/// cancelled or failed dialog leaves FileName empty, FileNames null and Proceed false.
		/// </summary>
		private bool Handler_ShowOpenFile(object sender, MsgShowOpenFile showOpenFile)
		{
			OpenFileDialog dialogOpenFile = new OpenFileDialog();
			dialogOpenFile.Title = showOpenFile.Title;
			dialogOpenFile.FileName = showOpenFile.FileName;
			// The path is normalised first; a string that cannot be normalised becomes empty and
			// the dialog picks its own start folder.
			dialogOpenFile.InitialDirectory = CheckInitialDirectory(showOpenFile.InitialDirectory);
			dialogOpenFile.Filter = showOpenFile.Filter;
			dialogOpenFile.FilterIndex = showOpenFile.FilterIndex;
			dialogOpenFile.DefaultExt = showOpenFile.DefaultExt;
			dialogOpenFile.Multiselect = showOpenFile.Multiselect;
			dialogOpenFile.ShowReadOnly = showOpenFile.ShowReadOnly;
			dialogOpenFile.ReadOnlyChecked = showOpenFile.ReadOnlyChecked;
			dialogOpenFile.AddExtension = showOpenFile.AddExtension;
			dialogOpenFile.CheckFileExists = showOpenFile.CheckFileExists;
			dialogOpenFile.CheckPathExists = showOpenFile.CheckPathExists;
			dialogOpenFile.ValidateNames = showOpenFile.ValidateNames;

			showOpenFile.FileName = string.Empty;
			showOpenFile.FileNames = null;
			showOpenFile.Proceed = false;
			// GetFullPath does not check that the folder exists or is reachable, so showing the
			// dialog may still throw.
			try
			{
				if (dialogOpenFile.ShowDialog().GetValueOrDefault(false))
				{
					showOpenFile.FileName = dialogOpenFile.FileName;
					showOpenFile.FileNames = dialogOpenFile.FileNames;
					showOpenFile.Proceed = true;
				}
			}
			catch (Exception handledEx) when (IsInitialDirectoryAccessError(handledEx))
			{
				// Only IO, access and argument exceptions reach here, because of the filter; the
				// dialog is shown once more, starting in the user's documents folder, and any
				// other exception propagates to the sender.
				dialogOpenFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				if (dialogOpenFile.ShowDialog().GetValueOrDefault(false))
				{
					showOpenFile.FileName = dialogOpenFile.FileName;
					showOpenFile.FileNames = dialogOpenFile.FileNames;
					showOpenFile.Proceed = true;
				}
			}
			return true;
		}

		/// <summary>
		/// Follows the same steps as the open-file handler, with save prompts instead of
		/// multi-select and a single file name as output.
		/// </summary>
		private bool Handler_ShowSaveFile(object sender, MsgShowSaveFile showSaveFile)
		{
			SaveFileDialog dialogSaveFile = new SaveFileDialog();
			dialogSaveFile.Title = showSaveFile.Title;
			dialogSaveFile.FileName = showSaveFile.FileName;
			dialogSaveFile.InitialDirectory = CheckInitialDirectory(showSaveFile.InitialDirectory);
			dialogSaveFile.Filter = showSaveFile.Filter;
			dialogSaveFile.FilterIndex = showSaveFile.FilterIndex;
			dialogSaveFile.DefaultExt = showSaveFile.DefaultExt;
			dialogSaveFile.CreatePrompt = showSaveFile.CreatePrompt;
			dialogSaveFile.OverwritePrompt = showSaveFile.OverwritePrompt;
			dialogSaveFile.AddExtension = showSaveFile.AddExtension;
			dialogSaveFile.CheckFileExists = showSaveFile.CheckFileExists;
			dialogSaveFile.CheckPathExists = showSaveFile.CheckPathExists;

			// Clearing the outputs first means a cancelled dialog reports an empty name and
			// Proceed false.
			showSaveFile.FileName = string.Empty;
			showSaveFile.Proceed = false;
			try
			{
				if (dialogSaveFile.ShowDialog().GetValueOrDefault(false))
				{
					showSaveFile.FileName = dialogSaveFile.FileName;
					showSaveFile.Proceed = true;
				}
			}
			catch (Exception handledEx) when (IsInitialDirectoryAccessError(handledEx))
			{
				dialogSaveFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				if (dialogSaveFile.ShowDialog().GetValueOrDefault(false))
				{
					showSaveFile.FileName = dialogSaveFile.FileName;
					showSaveFile.Proceed = true;
				}
			}
			return true;
		}

		private bool Handler_ShowOpenFolder(object sender, MsgShowOpenFolder showOpenFolder)
		{
			// The picker takes a native window handle rather than a WPF Window, so the owner is
			// turned into an HWND.
			FolderPicker picker = new FolderPicker();
			
			var owner = ResolveOwner(sender);
			// With no owner found, IntPtr.Zero is passed and the picker has no parent window.
			IntPtr parentHwnd = IntPtr.Zero;
			if (owner != null)
			{
				parentHwnd = new WindowInteropHelper(owner).Handle;
			}

			picker.Title = showOpenFolder.Description;
			picker.InputPath = showOpenFolder.SelectedPath;
			picker.Multiselect = false;
			picker.OkButtonLabel = "Select Folder";

			// SelectedPath and Proceed are set on both branches, so a cancel always clears the
			// path.
			if (picker.ShowDialog(parentHwnd, false).GetValueOrDefault())
			{
				showOpenFolder.SelectedPath = picker.ResultPath;
				showOpenFolder.Proceed = true;
			}
			else
			{
				showOpenFolder.SelectedPath = string.Empty;
				showOpenFolder.Proceed = false;
			}
			return true;
		}

		#endregion
		#region Web Dialogs

		/// <summary>
		/// On cancel, Link and Proceed are not touched and keep whatever values the sender put
		/// there.
		/// </summary>
		private bool Handler_ShowOpenLink(object sender, MsgShowOpenLink showOpenLink)
		{
			OpenLinkDialog openLinkDialog = new OpenLinkDialog();
			openLinkDialog.Owner = ResolveOwner(sender);
			if (openLinkDialog.ShowDialog().GetValueOrDefault(false))
			{
				showOpenLink.Link = openLinkDialog.ViewModel.Link;
				showOpenLink.Proceed = true;
			}
			return true;
		}

		#endregion

		private bool Handler_ShowChooseFont(object sender, MsgShowChooseFont showChooseFont)
		{
			ChooseFontDialog chooseFontDialog = new ChooseFontDialog();
			chooseFontDialog.Title = showChooseFont.Title;
			chooseFontDialog.FontInfo = showChooseFont.FontInfo;
			// On cancel FontInfo is set to null, so the sender's input value is not handed back.
			if (chooseFontDialog.ShowDialog().GetValueOrDefault(false))
			{
				showChooseFont.FontInfo = chooseFontDialog.FontInfo;
				showChooseFont.Proceed = true;
			}
			else
			{
				showChooseFont.FontInfo = null;
				showChooseFont.Proceed = false;
			}
            return true;
        }
		private bool Handler_ShowChooseColor(object sender, MsgShowChooseColor showChooseColor)
		{
			ChooseColorDialog chooseColorDialog = new ChooseColorDialog();
			chooseColorDialog.Title = showChooseColor.Title;
			chooseColorDialog.Color = showChooseColor.Color;
			chooseColorDialog.ShowAlpha = showChooseColor.ShowAlpha;
			if (chooseColorDialog.ShowDialog().GetValueOrDefault(false))
			{
				showChooseColor.Color = chooseColorDialog.Color;
				showChooseColor.Proceed = true;
			}
			else
			{
				// Transparent is only a placeholder on cancel; since a chosen color may also be
				// transparent when alpha is shown, the sender must check Proceed.
				showChooseColor.Color = Colors.Transparent;
				showChooseColor.Proceed = false;
			}
			return true;
		}

		#region Shell Methods
		/// <summary>
		/// Returns false for a null message, an empty name, a file that does not exist or a failed
		/// start, and true once Explorer is launched.
		/// </summary>
		private bool Handler_ShowFile(object sender, MsgShowFile showFile)
		{
			if (string.IsNullOrEmpty(showFile?.FileName))
			{
				return false;
			}
			if (File.Exists(showFile.FileName))
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				// The /select switch makes Explorer open the containing folder with the file
				// selected, and the quotes keep paths with spaces in one argument. Example: C:\a
				// b\c.txt becomes /e, /select, "C:\a b\c.txt".
				string strArguments = "/e, /select, \"" + showFile.FileName + "\"";
				try
				{
					startInfo.FileName = "explorer";
					startInfo.Arguments = strArguments;
					Process.Start(startInfo);
					return true;
				}
				catch (Exception ex)
				{
					// Start failures are logged and not rethrown, and the method then returns
					// false.
					AppLog.Output.WriteError("Showing '" + showFile.FileName + "'", ex);
				}
			}
			return false;
		}

		/// <summary>
		/// The path goes straight to Process.Start; any failure is logged and reported as false
		/// rather than thrown.
		/// </summary>
		private bool Handler_OpenFolder(object sender, MsgOpenFolder openFolder)
		{
			if (string.IsNullOrEmpty(openFolder?.DirectoryPath))
			{
				return false;
			}
			try
			{
				Process.Start(openFolder.DirectoryPath);
				return true;
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Showing '" + openFolder.DirectoryPath + "'", ex);
			}
			return false;
		}

		/// <summary>
		/// Hands the URL to Process.Start the same way the folder handler does, with the same
		/// logging and false result on failure.
		/// </summary>
		private bool Handler_OpenLink(object sender, MsgOpenLink openLink)
		{
			if (string.IsNullOrEmpty(openLink?.LinkURL))
			{
				return false;
			}
			try
			{
				Process.Start(openLink.LinkURL);
				return true;
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Opening '" + openLink.LinkURL + "'", ex);
			}
			return false;
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Turns a relative path into an absolute one, based on the process's current directory.
		/// Null, empty or malformed input gives an empty string, because every exception from
		/// GetFullPath is swallowed.
		/// </summary>
		private string CheckInitialDirectory(string initialDirectory)
		{
			if (string.IsNullOrEmpty(initialDirectory))
			{
				return string.Empty;
			}
			try
			{
				return System.IO.Path.GetFullPath(initialDirectory);
			}
			catch
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// Filter for the file dialog retry: true for IO, access and argument exceptions, which
		/// also covers their subclasses.
		/// </summary>
		private static bool IsInitialDirectoryAccessError(Exception handledEx)
		{
			return handledEx is IOException
				|| handledEx is UnauthorizedAccessException
				|| handledEx is ArgumentException;
		}

		/// <summary>
		/// Owner lookup order: the main view model's Presenter when it is a Window, then the window
		/// the view manager maps to that view model, then the active application window. A null
		/// result leaves the dialog without an owner.
		/// </summary>
		private Window ResolveOwner(object objViewModel)
		{
			Window owner = null;
			// A sender that is not an IViewModel is passed on as null.
			IViewModelMain viewModelMain = ModelHelper.FindParent<IViewModelMain>(objViewModel as IViewModel);
			if (viewModelMain != null)
			{
				owner = viewModelMain.Presenter as Window;
				if (owner == null)
				{
					owner = ViewManager.FindModelsView<Window>(viewModelMain);
				}
			}
			if (owner == null)
			{
				owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
			}
			return owner;
		}
		#endregion
	}
}
