using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using System;
using System.Windows;
using DataCompare.WPFGUI.WindowView.Options.Interface;
using DataCompare.WPFGUI.WindowView.Options.Pages.Shared;
using DataCompare.WPFGUI.WindowView.Options.Pages;
using DataCompare.WPFGUI.WindowView.Options.Params;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.ApplicationCore.WPF.Interfaces;

namespace DataCompare.WPFGUI.WindowView.Options
{
	/// <summary>
	/// Options dialog model: holds the settings under edit and the page being shown, and prompts to
	/// save on close.
	/// </summary>
	public class WindowOptionsModel : BaseWindowViewModel, ISettingsContainer
	{
		/// <summary>
		/// Holds the settings being modified in the view
		/// </summary>
		private OptionsParams _optionsParams;

		/// <summary>
		/// Stores the number of changes when the parameters were assigned
		/// </summary>
		private int _intChangeCount;

		/// <summary>
		/// The display model showing in a viewer
		/// </summary>
		private OptionPageBase _objPanelModel;

		#region "Constructors"

		public WindowOptionsModel()
		{
		}

		#endregion

		#region "Methods"

		protected override void DisposeObject()
		{
			Parameters = null;

			base.DisposeObject();
		}

		#endregion

		#region "Properties"

		public OptionsParams Parameters {
			get { return _optionsParams; }
			// Setting new parameters resets the page to Format and takes a new change-count
			// baseline; null clears both.
			set {
				if (Equals(_optionsParams, value) == false) {
					_optionsParams = value;
					// Handle this inside set method
					if (_optionsParams != null) {
						PanelItem = new OptionPageFormatModel(this);
					} else {
						PanelItem = null;
					}
					SyncChangeCount();
				}
			}
		}

		/// <summary>
		/// The display model currently showing
		/// </summary>
		public OptionPageBase PanelItem {
			get { return _objPanelModel; }
			set {
				// The old page is closed before the new one is opened, so two pages are never open
				// at once.
				if (Equals(_objPanelModel, value) == false) {
					// Close current panel
					if (_objPanelModel != null)
						_objPanelModel.PageClose();

					_objPanelModel = value;
						
					if (_objPanelModel != null)
						_objPanelModel.PageOpen();

					RaisePropertyChanged(nameof(PanelItem));
				}
			}
		}

		/// <summary>
		/// These throw if no parameters are assigned.
		/// </summary>
		public IOptionCache ApplicationSettings {
			get { return _optionsParams.ApplicationSettings; }
		}

		public IOptionCache UserSettings {
			get { return _optionsParams.UserSettings; }
		}
		#endregion

		#region "Public Methods"

		/// <summary>
		/// Perform the parameter operation, e.g. Save
		/// </summary>
		public bool? CompleteOperation(string parameter)
		{
			switch(parameter)
			{
			case "Save":
				Options_Save();
				break;
			}
			// True if anything changed, saved or not, which becomes the dialog result.
			return _optionsParams?.TotalChangeCount > 0;
		}

		public bool CanCompleteOperation(string parameter)
		{
			switch (parameter) {
			case "Save":
				// Save is enabled only while there are more pending changes than at assignment;
				// with no parameters the lifted comparison is false.
				return _intChangeCount < _optionsParams?.ChangeCount;
			}
			// Standard answer for all other operations
			return true;
		}

		/// <summary>
		/// Confirm closing of window and clean up
		/// </summary>
		/// <returns>Return false just to stop window closing</returns>
		public bool ConfirmClose()
		{
			// If there are no pending changes the close goes ahead with no prompt.
			bool result = true;

			// If any changes then pester user to save or clear
			if (_optionsParams.ChangeCount>0) {
				var objMessage = new MsgActionConfirmSingle() {
					Name = "Confirm Close",
					Message = "The current settings have changed. Would you like to save them?",
					ShowCancel = true
				};
				ApplicationInstance.Current.Mediator.SendOne(this, objMessage);
				if (objMessage.Proceed) {
					Options_Save();
				} else {
					// "No" lets the window close and drops the edits; Cancel keeps the window
					// open.
					result = !objMessage.Cancelled;
				}
				// After a save or a discard the pending edits are cleared, so the prompt is not
				// shown again.
				if (result) {
					Options_Clear();
				}
			}
			// Return to window as a cancel or not
			return result;
		}
		#endregion

		#region "Commands"

		private RelayCommand _relayCmdShowFormat;
		public RelayCommand CommandShowFormat {
			get { return _relayCmdShowFormat ?? (_relayCmdShowFormat = new RelayCommand(this.ActionShowFormat)); }
		}

		private RelayCommand _relayCmdShowAppearance;
		public RelayCommand CommandShowAppearance {
			get { return _relayCmdShowAppearance ?? (_relayCmdShowAppearance = new RelayCommand(this.ActionShowAppearance)); }
		}

		private RelayCommand _relayCmdShowNetwork;
		public RelayCommand CommandShowNetwork {
			get { return _relayCmdShowNetwork ?? (_relayCmdShowNetwork = new RelayCommand(this.ActionShowNetwork)); }
		}

		private RelayCommand _relayCmdSave;
		public RelayCommand CommandSave {
			get { return _relayCmdSave ?? (_relayCmdSave = new RelayCommand(this.ActionSave, this.ActionCanSave)); }
		}

		#endregion

		#region "Action Methods"

		private void ActionShowFormat(object objParam)
		{
			this.PanelItem = new OptionPageFormatModel(this);
		}

		private void ActionShowAppearance(object objParam)
		{
			this.PanelItem = new OptionPageAppearanceModel(this);
		}

		private void ActionShowNetwork(object objParam)
		{
			this.PanelItem = new OptionPageNetworkModel(this);
		}

		private void ActionSave(object objParam)
		{
			Options_Save();
		}

		private bool ActionCanSave(object objParam)
		{
			return _intChangeCount < _optionsParams?.ChangeCount;
		}

		private void Options_Save()
		{
			_optionsParams.Save();
			// The Appearance page's colour theme and mode take effect at once.
			ApplicationInstance.Current.Services.Locate<IAppVisualService>().ApplyCurrentTheme();
		}

		private void Options_Clear()
		{
			_optionsParams.Clear();
		}

		#endregion

		#region "Monitoring"

		private void SyncChangeCount()
		{
			// -1 marks "no parameters", so it stays below any real change count.
			if (_optionsParams == null)
				_intChangeCount = -1;
			else
				_intChangeCount = _optionsParams.ChangeCount;
		}

		#endregion
	}
}
