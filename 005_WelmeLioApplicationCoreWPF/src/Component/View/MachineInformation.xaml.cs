/*
 * Code-behind whose typed DataContext accessor hides the inherited one and reads and writes the
 * same underlying value.
 */
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Component.View
{
	/// <summary>
	/// Interaction logic for MachineInformation.xaml
	/// </summary>
	public partial class MachineInformation : UserControl
	{
		public MachineInformation()
		{
			InitializeComponent();
		}
		public new MachineInformation DataContext
        {
            get
            {
                // Throws InvalidCastException if the value is not a MachineInformation.
                return (MachineInformation)base.DataContext;
            }
            set
            {
                base.DataContext = value;
            }
        }
    }
}
