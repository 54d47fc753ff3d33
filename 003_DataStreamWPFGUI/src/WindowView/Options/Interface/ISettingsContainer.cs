/*
 * Contract giving access to two option caches, one for application settings and one for user
 * settings.
 */
namespace DataStream.WPFGUI.WindowView.Options.Interface
{
    public interface ISettingsContainer
    {
        IOptionCache ApplicationSettings { get; }

        IOptionCache UserSettings { get; }

    }
}
