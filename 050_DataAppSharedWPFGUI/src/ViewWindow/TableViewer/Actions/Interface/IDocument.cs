namespace DataApp.Shared.WPFGUI.ViewWindow.TableViewer.Actions.Interface
{
    /// <summary>
    /// A document (a table loaded from a file) that table actions work on.
    /// </summary>
    public interface IDocument
    {
    }
}
