/*
 * Carries the data for a view state notification: the view model affected and the kind of change,
 * both fixed at construction and read-only afterwards.
 */
using WelmeLio.Core.MVVM.Interface;

namespace WelmeLio.Core.WPFGUI.Events
{
  public class ViewStateEventEventArgs
  {
    private readonly StateChange _stateChange;
    private readonly IViewModel _viewModel;

    public ViewStateEventEventArgs(IViewModel viewModel, StateChange stateChange)
    {
      _viewModel = viewModel;
      _stateChange = stateChange;
    }

    public StateChange Change
    {
      get { return _stateChange; }
    }

    public IViewModel ViewModel
    {
      get { return _viewModel; }
    }
  }
}
