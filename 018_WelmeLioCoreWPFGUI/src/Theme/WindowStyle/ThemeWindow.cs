using System.ComponentModel;
using System.Windows;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace WelmeLio.Core.WPFGUI.Theme.WindowStyle
{
    /// <summary>
    /// Base window of the themed dialogs and main windows; it presents its window model, so the
    /// view manager gives that model this window as its presenter.
    /// </summary>
    public class ThemeWindow : Window, IPresenter
    {
        /// <summary>
        /// The owner window, when it presents a model too.
        /// </summary>
        public IPresenter ParentPresenter => Owner as IPresenter;

        /// <summary>
        /// True once a close has gone past its Closing handlers uncancelled.
        /// </summary>
        public bool IsClosing { get; private set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            IsClosing = !e.Cancel;
        }

        /// <summary>
        /// The window holds nothing more to free; it goes through Close.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Closes the window. A result is given to a modal window as its DialogResult (which closes
        /// it); null keeps the result already set.
        /// </summary>
        public void Close(bool? dialogResult)
        {
            if (dialogResult.HasValue)
            {
                DialogResult = dialogResult;
            }
            else
            {
                Close();
            }
        }
    }
}
