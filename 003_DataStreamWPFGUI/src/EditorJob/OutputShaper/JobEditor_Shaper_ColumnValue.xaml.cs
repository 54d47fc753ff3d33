/*
 * Code-behind for the column-value shaper editor control. It loads its XAML, exposes its
 * DataContext cast to JobEditor_Shaper_ColumnValueModel, and passes that model's rule out through
 * IJobEditor.
 */
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
	/// <summary>
	/// Interaction logic for JobEditor_Shaper_ColumnValue.xaml
	/// </summary>
	public partial class JobEditor_Shaper_ColumnValue : UserControl, IJobEditor
	{
		#region Constructor

		public JobEditor_Shaper_ColumnValue()
		{
			InitializeComponent();

			Unloaded += Control_Unloaded;
		}
		#endregion // Constructor

		#region Properties
		public JobEditor_Shaper_ColumnValueModel ViewModel
		{
			// A null DataContext gives null; a DataContext of any other type throws
			// InvalidCastException.
			get { return (JobEditor_Shaper_ColumnValueModel)DataContext; }
		}

		Engine.Job.Rules.JobRule_Base IJobEditor.Rule
		{
			get { return ViewModel.Rule; }
		}
		#endregion // Properties

		#region Events
		private void Control_Unloaded(object sender, RoutedEventArgs e)
		{
			// The handler removes itself, so it runs only on the first unload of this instance.
			Unloaded -= Control_Unloaded;
		}

		#endregion // Events
	}
}
