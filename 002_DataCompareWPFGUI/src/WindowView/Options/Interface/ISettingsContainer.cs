/*
 * Holds two option caches, one for application settings and one for user settings.
 */
using WelmeLio.Core.Architecture;

namespace DataCompare.WPFGUI.WindowView.Options.Interface
{
    public interface ISettingsContainer
    {
        IOptionCache ApplicationSettings { get;  }
        IOptionCache UserSettings { get; }
    }

}
