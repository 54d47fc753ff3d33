using DataCompare.WPFGUI.WindowView.Options.Interface;
using WelmeLio.Core.Common;

namespace DataCompare.WPFGUI.WindowView.Options.Pages.Shared
{
    /// <summary>
    /// One page of the options window, reading and writing through the window's setting caches.
    /// </summary>
    public abstract class OptionPageBase : NotificationObject
    {
        private readonly ISettingsContainer _settingsContainer;

        protected OptionPageBase(ISettingsContainer settingsContainer)
        {
            _settingsContainer = settingsContainer;
        }

        public ISettingsContainer SettingsContainer => _settingsContainer;

        public abstract string Title { get; }

        protected internal virtual void PageOpen()
        {
        }

        protected internal virtual void PageClose()
        {
        }
    }
}
