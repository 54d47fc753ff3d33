using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Model
{
    /// <summary>
    /// The activity panels open on a compare page, at most one of each type.
    /// </summary>
    public class ActivityPanelModelCollection : BoundCollection<IActivityPanel>
    {
        public IActivityPanel FindPanel(ActivityPanelType panelType)
        {
            return Find(panel => panel.PanelType == panelType);
        }
    }
}
