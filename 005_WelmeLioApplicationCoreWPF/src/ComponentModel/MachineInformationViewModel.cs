/*
 * Owns one MachineInformation object, created in the constructor and exposed read-only, and offers
 * a command that copies its ComputerID to the clipboard.
 */
using WelmeLio.ApplicationCore.Boot.Model;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using System.Windows;

namespace WelmeLio.ApplicationCore.WPF.Component.ViewModel {
	public class MachineInformationViewModel:BaseViewModel {
		private readonly MachineInformation _machineInformation;
		private RelayCommand _rcCopyComputerID;

		public MachineInformationViewModel() {
			_machineInformation = new MachineInformation();
		}

		public MachineInformation Information {
			get { return _machineInformation; }
		}

		public RelayCommand CommandCopyComputerID {
			// Created on first read and cached, so every later read returns the same RelayCommand
			// instance.
			get { return _rcCopyComputerID ?? (_rcCopyComputerID = new RelayCommand(ActionCopyComputerID)); }
		}

		private void ActionCopyComputerID( object obj ) {
			Clipboard.SetText(_machineInformation.ComputerID);
		}
	}
}
