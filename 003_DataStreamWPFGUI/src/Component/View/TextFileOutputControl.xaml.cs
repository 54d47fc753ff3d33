namespace DataStream.WPFGUI.Component.View
{
	/// <summary>
	/// Interaction logic for TextFileOutputControl.xaml
	/// </summary>
	public partial class TextFileOutputControl : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TextFileOutputControl"/> class.
		/// </summary>
		public TextFileOutputControl()
		{
			//setup
			this.InitializeComponent();
			// Subscribing to Unloaded lets the control drop its handler once it leaves the visual
			// tree.
			this.Unloaded += Control_Unloaded;
		}

		/// <summary>
		/// Detach from the unloaded event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// After this the control gets no further Unloaded notice if it is loaded and unloaded
			// again.
			this.Unloaded -= Control_Unloaded;
		}
	}
}
