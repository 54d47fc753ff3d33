/*
 * Drives a file window that works in Open, Save or manage modes, all set by a ManageFileParams
 * object. Assigning FileParams sets up the folder list, rescans it and moves the selection handler
 * to the new object. Commands cover inline renaming, copying, deleting, import, export, completing
 * and closing, and each one ends any pending rename before it changes files. In Open and Save
 * modes, selecting a single file fills FileName, and completing writes the full path and Complete
 * back into the params before the window closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using WelmeLio.Core.Common;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.WPFGUI.Areas.ManageFiles.Constants;
using WelmeLio.Core.WPFGUI.Areas.ManageFiles.Model;
using WelmeLio.Core.WPFGUI.Areas.ManageFiles.Params;
using WelmeLio.Core.WPFGUI.EntityRelationship.Implimentation;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.ViewModel
{
	public class WindowManageFilesModel : BaseViewModelPresenter
	{
		private const string DEFAULT_TITLE = "Manage Files";

		private string _strWindowTitle = DEFAULT_TITLE;

		private string _strFileName = string.Empty;
		private readonly string _strFilePath = string.Empty;
		private ManageFileParams _manageFileParams = null;
		private readonly BindingFileViewList _fileViewList;

		public WindowManageFilesModel()
			: base()
		{
			_fileViewList = new BindingFileViewList();
		}

		public ManageFileParams FileParams
		{
			get { return _manageFileParams; }
			set
			{
				// ManageFileParams does not override Equals, so this is a reference check;
				// assigning the same object again neither rescans nor re-raises anything.
				if (!Equals(_manageFileParams, value))
				{
					// The handler is removed before the swap and added back only for a non-null
					// object, so at most one subscription exists.
					if (_manageFileParams != null)
						_fileViewList.SelectionChanged -= _viewFiles_SelectionChanged;

					_manageFileParams = value;

					if (_manageFileParams != null)
					{
						_fileViewList.RootDirectory = _manageFileParams.RootDirectory;
						_fileViewList.FileFilter = _manageFileParams.FileFilter;

						// Resets any earlier result, so an object that is used again does not
						// report a stale choice.
						_manageFileParams.Complete = false;

						_fileViewList.SelectionChanged += _viewFiles_SelectionChanged;
					}
					else
					{
						_fileViewList.RootDirectory = null;
						_fileViewList.FileFilter = null;
					}

					WindowTitle = _manageFileParams?.Title;

					_fileViewList.RefreshContent();

					// These properties are computed from the params, so bindings must be told to
					// read them again.
					RaisePropertyChanged(nameof(ShowCompleteCommand));
					RaisePropertyChanged(nameof(CompleteCommandName));
					RaisePropertyChanged(nameof(CloseCommandName));
					RaisePropertyChanged(nameof(ShowImport));
					RaisePropertyChanged(nameof(ShowExport));
					RaisePropertyChanged(nameof(ShowImportExport));
					RaisePropertyChanged(nameof(ViewFiles));
				}
			}
		}

		public string WindowTitle
		{
			get { return _strWindowTitle; }
			set
			{
				// A missing title falls back to "Manage Files".
				if (string.IsNullOrEmpty(value))
					value = DEFAULT_TITLE;

				SetAndNotify(ref _strWindowTitle, value);
			}
		}

		public string RootDirectory
		{
			get { return _fileViewList.RootDirectory; }
		}

		public string FileFilter
		{
			get { return _fileViewList.FileFilter; }
		}

		public string FileName
		{
			get { return _strFileName; }
			set
			{
				// Typed text is cleaned before it is stored, so the bound field can differ from
				// what was typed.
				string strValue = value.CleanFileNameEdit(string.Empty);
				SetAndNotify(ref _strFileName, strValue);
			}
		}

		public string FilePath
		{
			get { return _strFilePath; }
		}

		public string CompleteCommandName
		{
			get
			{
				if (_manageFileParams == null)
					return string.Empty;

				// The button label is the enum member's own name, "Open" or "Save"; other modes
				// give an empty label.
				switch (_manageFileParams.Mode)
				{
					case ManageMode.Open: return nameof(ManageMode.Open);
					case ManageMode.Save: return nameof(ManageMode.Save);
				}

				return string.Empty;
			}
		}

		public bool ShowCompleteCommand
		{
			get
			{
				if (_manageFileParams == null)
					return false;

				switch (_manageFileParams.Mode)
				{
					case ManageMode.Open:
					case ManageMode.Save:
						return true;
				}

				return false;
			}
		}

		public string CloseCommandName
		{
			get
			{
				if (_manageFileParams == null)
					return string.Empty;

				// In Open and Save modes the close button cancels the choice; in any other mode it
				// is just "Close".
				switch (_manageFileParams.Mode)
				{
					case ManageMode.Open:
					case ManageMode.Save:
						return "Cancel";
				}

				return "Close";
			}
		}

		public bool ShowImport
		{
			get { return _manageFileParams?.ImportFileAction != null; }
		}

		public bool ShowExport
		{
			get { return _manageFileParams?.ExportFileAction != null; }
		}

		public bool ShowImportExport
		{
			get { return (ShowImport || ShowExport); }
		}

		public BindingFileViewList ViewFiles
		{
			get { return _fileViewList; }
		}

		private string _strFileRenaming;
		public string FileRenaming
		{
			get { return _strFileRenaming; }
			set
			{
				string strValue = value.CleanFileNameEdit(string.Empty);
				SetAndNotify(ref _strFileRenaming, strValue);
			}
		}

		public bool? CheckCloseState(string parameter)
		{
			// An unfinished dialog clears the returned name, so the caller cannot pick up a stale
			// path.
			if (!_manageFileParams.Complete)
			{
				_manageFileParams.FileName = null;
				return false;
			}

			return true;
		}

		public void CloseRename(bool bCommit)
		{
			EndRename(bCommit);
		}

		private RelayCommand _relayCmdRename;
		public RelayCommand CommandRename
		{
			get { return _relayCmdRename ?? (_relayCmdRename = new RelayCommand(ActionRename, ActionCanRename)); }
		}

		private void ActionRename(object objParam)
		{
			BeginRename();
		}

		private bool ActionCanRename(object objParam)
		{
			// A null edit text means no rename is in progress, and renaming needs exactly one
			// selected file.
			return ((_strFileRenaming == null) && (_fileViewList.SelectedCount == 1));
		}

		private RelayCommand _relayCmdRenameSave;
		public RelayCommand CommandRenameSave
		{
			get { return _relayCmdRenameSave ?? (_relayCmdRenameSave = new RelayCommand(ActionRenameSave, ActionCanRenameSave)); }
		}

		private void ActionRenameSave(object obj)
		{
			EndRename(true);
		}

		private bool ActionCanRenameSave(object obj)
		{
			BindingFileView item = _fileViewList.EditingItem?.Model;
			// Save stays disabled while the new name matches an existing file, which includes the
			// file's own unchanged name.
			return ((item != null) && _fileViewList.CanRenameFile(item, _strFileRenaming));
		}

		private RelayCommand _relayCmdRenameCancel;
		public RelayCommand CommandRenameCancel
		{
			get { return _relayCmdRenameCancel ?? (_relayCmdRenameCancel = new RelayCommand(ActionRenameCancel)); }
		}

		private void ActionRenameCancel(object obj)
		{
			EndRename(false);
		}

		private RelayCommand _relayCmdCopy;
		public RelayCommand CommandCopy
		{
			get { return _relayCmdCopy ?? (_relayCmdCopy = new RelayCommand(ActionCopy, ActionCanCopy)); }
		}

		private void ActionCopy(object objParam)
		{
			EndRename(true);

			List<BindingFileView> items = _fileViewList
												.GetSelectedItems()
												.ToList();

			foreach (BindingFileView item in items)
				item.MakeDuplicate();

			// Rescans the folder so the list matches the disk after copying.
			_fileViewList.RefreshContent();
		}

		private bool ActionCanCopy(object objParam)
		{
			return (_fileViewList.SelectedCount > 0);
		}

		private RelayCommand _relayCmdDelete;
		public RelayCommand CommandDelete
		{
			get { return _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete, ActionCanDelete)); }
		}

		private void ActionDelete(object objParam)
		{
			EndRename(true);

			List<BindingFileView> items = _fileViewList
											.GetSelectedItems()
											.ToList();

			var msg = new Confirmation.Messages.MsgActionConfirmMultiple() { Name = "Confirm Delete Files", Message = "Are you sure you want to delete the selected file(s)?", Items = items };
			// Proceed is read right after SendOne returns, so the confirmation handler must set it
			// synchronously; the folder is rescanned even when the user declines.
			Architecture.EntityRelationship.ApplicationInstance.Current.Mediator.SendOne(this, msg);

			if (msg.Proceed)
			{
				foreach (BindingFileView item in items)
					item.Delete();
			}

			_fileViewList.RefreshContent();
		}

		private bool ActionCanDelete(object objParam)
		{
			return (_fileViewList.SelectedCount > 0);
		}

		private RelayCommand _relayCmdImport;
		public RelayCommand CommandImport
		{
			get { return _relayCmdImport ?? (_relayCmdImport = new RelayCommand(ActionImport, ActionCanImport)); }
		}

		private void ActionImport(object objParam)
		{
			if (_manageFileParams?.ImportFileAction == null)
				return;

			// The callback gets the folder, and the list is rescanned only if it reports success.
			if (_manageFileParams.ImportFileAction(_fileViewList.RootDirectory))
				_fileViewList.RefreshContent();
		}

		private bool ActionCanImport(object objParam)
		{
			return (_manageFileParams?.ImportFileAction != null);
		}

		private RelayCommand _relayCmdExport;
		public RelayCommand CommandExport
		{
			get { return _relayCmdExport ?? (_relayCmdExport = new RelayCommand(ActionExport, ActionCanExport)); }
		}

		private void ActionExport(object objParam)
		{
			if (_manageFileParams?.ExportFileAction == null)
				return;

			EndRename(true);

			// Export gets full paths, built with the folder and extension, and its return value is
			// not used.
			string[] arrEntries = _fileViewList
									.GetSelectedItems()
									.Select((BindingFileView item) => { return item.FullPath; })
									.ToArray();

			_manageFileParams.ExportFileAction(arrEntries);
		}

		private bool ActionCanExport(object objParam)
		{
			if (_manageFileParams?.ExportFileAction == null)
				return false;

			return (_fileViewList.SelectedCount > 0);
		}

		private RelayCommand _relayCmdComplete;
		public RelayCommand CommandComplete
		{
			get { return _relayCmdComplete ?? (_relayCmdComplete = new RelayCommand(ActionComplete, ActionCanComplete)); }
		}

		private void ActionComplete(object objParam)
		{
			if (_manageFileParams == null)
				return;

			switch (_manageFileParams.Mode)
			{
				case ManageMode.Open:
				case ManageMode.Save:
					// The typed name becomes a full path; for example "report" with filter "txt"
					// gives "<folder>\report.txt". Complete is set before the close, so
					// CheckCloseState accepts it.
					_manageFileParams.FileName = _fileViewList.MakeFullFilePath(_strFileName.CleanFileName(string.Empty));
					_manageFileParams.Complete = true;
					break;
			}

			Presenter.Close(true);
		}

		private bool ActionCanComplete(object objParam)
		{
			if (_manageFileParams == null)
				return false;

			switch (_manageFileParams.Mode)
			{
				// Open needs the file to exist, while Save only needs a non-empty name.
				case ManageMode.Open: return System.IO.File.Exists(_fileViewList.MakeFullFilePath(_strFileName.CleanFileName(string.Empty)));
				case ManageMode.Save: return (!string.IsNullOrEmpty(_strFileName));
			}

			return false;
		}

		private RelayCommand _relayCmdClose;
		public RelayCommand CommandClose
		{
			get { return _relayCmdClose ?? (_relayCmdClose = new RelayCommand(ActionClose, ActionCanClose)); }
		}

		private void ActionClose(object objParam)
		{
			if (_manageFileParams != null)
			{
				// Cancelling clears both results, so the caller sees no choice.
				_manageFileParams.FileName = string.Empty;
				_manageFileParams.Complete = false;
			}

			Presenter.Close(false);
		}

		private bool ActionCanClose(object objParam)
		{
			return true;
		}

		private void BeginRename()
		{
			if (_strFileRenaming == null)
			{
				ItemEdit<BindingFileView> entry = _fileViewList.FirstSelectedEntry();
				if (entry != null)
				{
					// The edit text starts as the current name; its being non-null marks a rename
					// as in progress.
					_strFileRenaming = entry.Model.FileName;
					entry.IsEditing = true;
				}
			}
		}

		private void EndRename(bool bCommit)
		{
			if (_strFileRenaming != null)
			{
				if (bCommit)
				{
					ItemSelect<BindingFileView> entry = _fileViewList.EditingItem;
					// This goes through the FileName setter, which moves the file on disk. If the
					// move throws, the reset below is skipped and the rename stays open.
					if (entry != null)
						entry.Model.FileName = _strFileRenaming;
				}
			}

			// The edit text is reset and the list edit is closed even when no rename was running,
			// so every command can call this method safely.
			_strFileRenaming = null;

			_fileViewList.CloseEdit();
		}

		private void _viewFiles_SelectionChanged(BoundItemCollection<BindingFileView, ItemEdit<BindingFileView>> sender, BoundSelectChangeEventArgs<BindingFileView> args)
		{
			// Only a single selection in a mode other than manage fills FileName. The params are
			// never null here, because the handler is attached only while a params object is set.
			if ((_fileViewList.SelectedCount == 1) && (_manageFileParams.Mode != ManageMode.Manage))
			{
				if (args.Item.IsSelected)
					FileName = args.Item.Model.FileName;
			}
		}
	}
}
