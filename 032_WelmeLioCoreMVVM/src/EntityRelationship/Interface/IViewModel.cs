/*
 * Defines a view model that raises property change notifications and links to a parent, plus a
 * main variant that also exposes its presenter and a ModelMediator.
 */
using WelmeLio.Core.Architecture.EntityRelationship.Resources;
using WelmeLio.Core.Architecture.ZoneManager.Resources;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.EntityRelationship.Interface
{
  public interface IViewModel : INotifyPropertyChanged
  {
    IViewModel ParentViewModel { get; }
  }

  public interface IViewModelMain : IViewModel
  {
    IPresenter Presenter { get; }
    ModelMediator Mediator { get; }
  }
}
