/*
 * Base view model for message-bar items: it keeps the host given at construction, so derived items
 * can reach services and close the bar through MessageBar.
 */
using DataStream.WPFGUI.WindowView.Main.Notification.Interface;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.WindowView.Main.Notification.MessageBar
{
    public abstract class MessageBarItemModel : BaseViewModel
    {
        #region State & Dependency Fields

        private IMessageBarHost _messageBarHost;

        #endregion
        #region Initialization
        public MessageBarItemModel(IMessageBarHost messageBarHost)
        {
            _messageBarHost = messageBarHost;
        }

        protected override void DisposeObject()
        {
            // After disposal MessageBar returns null, so derived code must not use it once the
            // item is disposed.
            _messageBarHost = null;
            base.DisposeObject();
        }

        #endregion
        #region Public Properties
        public IMessageBarHost MessageBar => _messageBarHost;
        #endregion
    }
}
