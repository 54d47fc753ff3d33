/*
 * Service contract for open page containers: it exposes them as a read-only list with a change
 * counter and offers refresh, check and close-all calls.
 */
using System.Collections.ObjectModel;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Architecture.Interface;

namespace DataCompare.WPFGUI.Contract
{
    public interface IDataCompareWindowManagerService: IService
    {
        ReadOnlyCollection<IPageContainer> OpenWindows { get; }
        int OpenWindowChangeCount { get; }

        void RefreshWindowLists();
        void CheckOpenWindows();
        void CloseAllWindows();
    }
}
