/*
 * Disposable edit sub-panel with a parent, a title, an execute check, a periodic callback and a
 * settings save.
 */
using System;

namespace DataTools.WPFGUI.WindowView.Main.Interface
{
  public interface IEditSubPanel : IDisposable
  {
    IPanelEdit Parent { get; }
    String Title { get; }
    Boolean CanExecute();
    Boolean PeriodCallback();
    void SaveSettings();
  }
}
