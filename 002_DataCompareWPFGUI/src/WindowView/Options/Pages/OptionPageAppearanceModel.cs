/*
 * View model for the Appearance page of the options window. Its colour mode and theme properties
 * read and write the user-settings cache held by the owning WindowOptionsModel, under the keys
 * "Appearance/ColorMode" and "Appearance/ColorTheme". Edits stay in that cache until the window
 * model saves, and the save then applies the current theme. The page is opened and closed by the
 * window model's PanelItem setter.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Helper;
using System.Collections.Generic;
using System.Linq;
using DataCompare.WPFGUI.WindowView.Options.Pages.Shared;
using DataCompare.WPFGUI.WindowView.Options.Params;
using WelmeLio.Core.WPFGUI.Theming.Applicator;
using WelmeLio.Core.WPFGUI.Theming.Applicator.Model;
using WelmeLio.Core.WPFGUI.Theming.Constant;

namespace DataCompare.WPFGUI.WindowView.Options.Pages
{
	public class OptionPageAppearanceModel : OptionPageBase
	{
		private readonly ListEntryCollection<ColorMode> _listColorModes;

		private List<ThemeItem> _listThemes = null;

		public OptionPageAppearanceModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
		{
			_listColorModes = new ListEntryCollection<ColorMode>();

		}

		/// <summary>
		/// Title to show at top of the page
		/// </summary>
		public override string Title => "Appearance Settings";

		protected internal override void PageOpen()
		{
			ViewOpen();
		}

		protected internal override void PageClose()
		{
			ViewClose();
			base.PageClose();
		}


		/// <summary>
		/// Returns default(ColorMode) when the user settings hold no value for this key.
		/// </summary>
		public ColorMode ColorMode {
			get => SettingsContainer.UserSettings.GetValue("Appearance/ColorMode", default(ColorMode));
			set => SettingsContainer.UserSettings.SetValue("Appearance/ColorMode", value);
		}

		public string ColorTheme {
			// Falls back to "Blue" when no theme has been stored.
			get => SettingsContainer.UserSettings.GetValue("Appearance/ColorTheme", "Blue");
			set => SettingsContainer.UserSettings.SetValue("Appearance/ColorTheme", value);
		}

		/// <summary>
		/// The list is built on the first read and cached for this page instance. Themes are sorted
		/// by accent hue, then accent brightness, then accent name.
		/// </summary>
		public List<ThemeItem> ListThemes {
			get {
				if (_listThemes == null)
					_listThemes = ThemeApplicator.ListThemes()
						.OrderBy(item => item.AccentHSB.Hue)
						.ThenBy(item => item.AccentHSB.Brightness)
						.ThenBy(item => item.AccentName).ToList();
				return _listThemes;
			}
		}

		public ListEntryCollection<ColorMode> ColorModes {
			get { return _listColorModes; }
		}

		#region "Internals"

		private void ViewOpen()
		{
			ViewClose();
		}

		private void ViewClose()
		{
		}

		#endregion
	}
}
