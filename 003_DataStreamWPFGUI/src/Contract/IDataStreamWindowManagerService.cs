/*
 * Declares the service contract that tracks the application's open document windows as a read-only
 * collection. It pairs that collection with an integer change counter and methods to refresh the
 * window lists, check the open windows and close every window.
 */
using DataStream.Engine;
using DataStream.WPFGUI.Model;
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.ObjectModel;
using System.Windows;

namespace DataStream.WPFGUI.Contract
{
    public interface IDataStreamWindowManagerService : IService
    {

        /// <summary>
        /// A collection of our open windows
        /// </summary>
        ReadOnlyCollection<IDocumentContainer> OpenWindows { get; }


        int OpenWindowChangeCount { get; }

        //--------------

        void RefreshWindowLists();

        void CheckOpenWindows();

        void CloseAllWindows();


    }
}
