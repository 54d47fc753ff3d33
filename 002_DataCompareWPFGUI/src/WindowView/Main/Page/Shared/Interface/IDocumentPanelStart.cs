namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface
{
    /// <summary>
    /// The panel shown on a side of a compare page that has no document.
    /// </summary>
    public interface IDocumentPanelStart : IDocumentPanel
    {
    }
}
