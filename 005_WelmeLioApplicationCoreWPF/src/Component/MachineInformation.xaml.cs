/*
 * A user control whose DataContext is hidden by a typed wrapper that casts the base value, so an
 * object of another type throws on read.
 */
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Component {
	/// <summary>
	///     Interaction logic for MachineInformation.xaml
	/// </summary>
	public partial class MachineInformation:UserControl {
		public MachineInformation() {
			InitializeComponent();
		}

		public new MachineInformation DataContext { get { return (MachineInformation)base.DataContext; } set { base.DataContext = value; } }
	}
}
