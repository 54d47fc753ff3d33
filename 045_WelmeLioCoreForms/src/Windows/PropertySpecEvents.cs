namespace WelmeLio.Core.Forms.Windows
{
	#region PropertySpecEvents

	/// <summary>
	/// Event handler for PropertySpecs
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);

	#endregion PropertySpecEvents
}
