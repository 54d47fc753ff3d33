/*
 * Maps an activity panel type to a new panel view model bound to the given compare page.
 */
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect;

namespace DataCompare.WPFGUI.Mapper
{
    public static class ActivityPanelMapper
    {
        public static IActivityPanel CreatePanelViewModel(ActivityPanelType panelType, IPageCompare gridView)
        {
            switch(panelType)
            {
                case ActivityPanelType.Sort:
                    return new PanelActivitySortModel(gridView);

                // The search model starts with replace on, so Search turns it off.
                case ActivityPanelType.Search:
                    return new PanelActivitySearchModel(gridView) { EnableReplace = false };

                case ActivityPanelType.Replace:
                    return new PanelActivitySearchModel(gridView);
            }

            // Types other than Sort, Search and Replace give null, so callers must check the
            // result.
            return null;
        }
    }
}
