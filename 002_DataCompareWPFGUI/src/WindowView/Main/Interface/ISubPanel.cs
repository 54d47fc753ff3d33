using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    /// <summary>
    /// A panel shown below the pages of the main window, such as the document properties.
    /// </summary>
    public interface ISubPanel : IViewModel
    {
    }
}
