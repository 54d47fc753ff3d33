namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    /// <summary>
    /// Handles a change to a <see cref="SeparatorFormatCollection"/>.
    /// </summary>
    /// <param name="sender">The collection that changed.</param>
    /// <param name="e">The <see cref="SeparatorFormatChangeEventArgs"/> instance containing the event data.</param>
    public delegate void SeparatorFormatChangeEventHandler(SeparatorFormatCollection sender, SeparatorFormatChangeEventArgs e);
}
