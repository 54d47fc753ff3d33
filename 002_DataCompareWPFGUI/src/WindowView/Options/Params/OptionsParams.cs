using WelmeLio.Core.Architecture.Settings;
using DataCompare.WPFGUI.WindowView.Options.Common;
using DataCompare.WPFGUI.WindowView.Options.Interface;

namespace DataCompare.WPFGUI.WindowView.Options.Params
{
	/// <summary>
	/// Wraps application and user settings in edit caches and keeps a count of changes across
	/// saves.
	/// </summary>
	public class OptionsParams : ISettingsContainer
	{
		/// <summary>
		/// Cached application and user settings being edited
		/// </summary>
		private readonly IOptionCache _applicationSettings;
		private readonly IOptionCache _userSettings;

		/// <summary>
		/// Number of changes already saved
		/// </summary>
		private int _savedChangeCount;

		#region "Constructors"

		public OptionsParams(Setting applicationSettings, Setting userSettings)
		{
			_applicationSettings = new OptionCacheSetting(applicationSettings);
			_userSettings = new OptionCacheSetting(userSettings);
		}

		#endregion

		#region "Properties"

		public IOptionCache ApplicationSettings {
			get { return _applicationSettings; }
		}

		public IOptionCache UserSettings {
			get { return _userSettings; }
		}

		#endregion

		#region "Shared Code"

		/// <summary>
		/// The number of settings which have been changed
		/// </summary>
		public int ChangeCount {
			get { return _applicationSettings.ChangeCount + _userSettings.ChangeCount; }
		}

		/// <summary>
		/// The grand total of settings changed, both saved and current
		/// </summary>
		public int TotalChangeCount {
			// Example: 3 changes saved, then 2 more pending, gives a total of 5.
			get { return _savedChangeCount + ChangeCount; }
		}

		#endregion

		#region "Actions"

		/// <summary>
		/// Save the selected properties
		/// </summary>
		public void Save()
		{
			// The count is added before saving, since the caches' own counts may reset once saved.
			_savedChangeCount += ChangeCount;

			// Save settings
			_applicationSettings.Save();
			_userSettings.Save();
		}

		/// <summary>
		/// Undo any changes
		/// </summary>
		public void Clear()
		{
			// Only pending edits are dropped; the saved count is kept.
			_applicationSettings.Clear();
			_userSettings.Clear();
		}

		#endregion
	}
}
