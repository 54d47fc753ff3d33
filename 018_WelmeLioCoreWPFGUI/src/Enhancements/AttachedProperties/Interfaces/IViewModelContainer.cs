using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;

namespace WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Interfaces
{
    /// <summary>
    /// Marker contract for controls (<see cref="System.Windows.Window"/>,
    /// <see cref="System.Windows.Controls.UserControl"/>) and their DataContext
    /// (<see cref="BaseViewModel"/>) that may declare their own
    /// <see cref="BaseViewModel"/>.
    /// </summary>
    public interface IViewModelContainer
    {
        /// <summary>
        /// The view model this control or DataContext declares for itself, as opposed to an
        /// inherited DataContext.
        /// </summary>
        BaseViewModel LocalViewModel { get; }
    }
}
