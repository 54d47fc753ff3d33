using System.Windows;

namespace WelmeLio.Core.MVVM.ViewManagement.Interfaces
    {
    /// <summary>
    /// Indicates that the view model can be managed from a view manager.
    /// </summary>
    public interface IManagedViewModel
        {
        /// <summary>
        /// Called just before view is managed.
        /// </summary>
        void OnViewOpening();

        /// <summary>
        /// Called after the view has been detached, allowing final unload actions to occur.
        /// </summary>
        void OnViewClosed();
        }

    /// <summary>
    /// Indicates that the view model can be held in a paged stack.
    /// </summary>
    public interface IPagedViewModel
        {
        /// <summary>
        /// Called when added to a paged stack, so the entry can potentially prepare itself in some way.
        /// </summary>
        void OnPageAdded();

        /// <summary>
        /// Called when removed from a paged stack, allowing final unload actions to occur.
        /// </summary>
        void OnPageRemoved();
        }
    }
