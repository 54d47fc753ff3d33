/*
 * Side panel contract for context about one preview cell. SetCell receives a preview table, column
 * and row and returns a bool for success, ClearCell takes no arguments, and UpdateMessage passes
 * in a cell message string.
 */
using DataStream.Engine.Job;
using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;
using DataStream.WPFGUI.WindowView.Main.Constants;
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Interface
{
    public interface ISidePanelJobContext : ISidePanel
    {
        bool SetCell(PreviewTable previewTable, IDataColumn column, IDataRow row);

        void ClearCell();

        void UpdateMessage(string cellMessage);
        
    }
}
