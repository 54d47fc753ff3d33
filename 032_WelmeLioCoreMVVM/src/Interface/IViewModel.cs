using System.ComponentModel;

namespace WelmeLio.Core.MVVM.Interface
{
  /// <summary>
  /// Marks a view model of the ViewModel.BaseViewModel kind.
  /// </summary>
  public interface IViewModel : INotifyPropertyChanged
  {
  }
}
