/*
 * Holds the dark-mode flag and the accent name, which defaults to Blue, for a theme that
 * subclasses apply through ApplyCurrentTheme. ApplyTheme pushes both settings to the running WPF
 * application and refills a name-to-color cache that GetThemeColor reads. IsWindowsThemeLight lets
 * a subclass follow the Windows app theme.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.WPFGUI.Theming.Applicator;
using WelmeLio.Core.WPFGUI.Theming.Interface;

namespace WelmeLio.ApplicationCore.WPF.Services
{
	public abstract class AppVisualService :
		IAppVisualService,
		IThemeColorSupplier
	{
		#region Data 

		private bool _darkMode;
		private string _accentName = "Blue";
		private readonly Dictionary<string, Color> _themColors = new Dictionary<string, Color>();

		#endregion

		#region Constructors

		public AppVisualService()
		{
		}

		#endregion

		#region Public Methods

		public bool DarkMode
		{
			get
			{
				return _darkMode;
			}
			set
			{
				_darkMode = value;
			}
		}

		public string AccentName
		{
			get
			{
				return _accentName;
			}
			set
			{
				_accentName = value;
			}
		}

		/// <summary>
		/// Returns null for unknown names, and for every name until ApplyTheme has filled the
		/// cache.
		/// </summary>
		public Color? GetThemeColor(string name)
		{
			if (_themColors.TryGetValue(name, out var result))
			{
				return result;
			}

			return null;
		}
		#endregion

		#region Private Methods

		protected void ApplyTheme()
		{
			ThemeApplicator.ApplyTheme(
				Application.Current,
				_accentName,
				_darkMode);

			ThemeApplicator.GetThemeColors(
				_accentName,
				_darkMode,
				_themColors);
		}

		public abstract void ApplyCurrentTheme();

		// https://stackoverflow.com/questions/51334674/how-to-detect-windows-10-light-dark-mode-in-win32-application
		private const string RegistryKeyPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize";
		private const string RegistryValueName = "AppsUseLightTheme";

		/// <summary>
		/// Reads the per-user AppsUseLightTheme registry value, where 0 means dark; a missing key,
		/// a missing value or a value that is not an integer counts as light.
		/// </summary>
		protected bool IsWindowsThemeLight()
		{
			var intValue = 1;
			using (var personalizeKey = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
			{
				var value = personalizeKey?.GetValue(RegistryValueName);
				if (value is int)
				{
					intValue = (int)value;
				}
			}

			return intValue > 0;

		}
		#endregion
	}
}
