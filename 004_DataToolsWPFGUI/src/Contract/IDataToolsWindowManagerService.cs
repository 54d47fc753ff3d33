/*
 * Service that lists the open document windows, keeps a change count for that list, and can
 * refresh the window lists or close them all.
 */
using System;
using System.Collections.ObjectModel;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Architecture.Interface;

namespace DataTools.WPFGUI.Contract
{
  public interface IDataToolsWindowManagerService : IService
  {
    ReadOnlyCollection<IDocumentContainer> OpenWindows       { get; }
    Int32                                     OpenWindowChangeCount { get; }

    void RefreshWindowLists();

    void CloseAllWindows();
  }
}
