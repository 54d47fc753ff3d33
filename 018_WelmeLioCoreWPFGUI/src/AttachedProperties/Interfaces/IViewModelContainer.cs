using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces
{
    /// <summary>
    /// Controls (and their DataContext) that declare their own zoned view model, as opposed to an
    /// inherited DataContext; the Enhancements.AttachedProperties.Interfaces form is for
    /// presenter-based view models.
    /// </summary>
    public interface IViewModelContainer
    {
        BaseViewModel LocalViewModel { get; }
    }
}
