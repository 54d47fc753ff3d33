using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    /// <summary>
    /// A panel shown above the pages of the main window, such as the file navigation.
    /// </summary>
    public interface ISuperPanel : IViewModel
    {
    }
}
