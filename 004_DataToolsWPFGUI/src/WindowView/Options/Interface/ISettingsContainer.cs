/*
 * Exposes two option caches, one for application settings and one for user settings.
 */
using WelmeLio.ApplicationCore.Boot.Model;

namespace DataTools.WPFGUI.WindowView.Options.Interface
{
  public interface ISettingsContainer
  {
    IOptionCache ApplicationSettings { get; }
    IOptionCache UserSettings        { get; }

  }
}
