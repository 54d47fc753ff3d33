/*
 * Applies the application's visual settings to a two-sided preview, with a source and a target
 * grid and a source and a target text editor. The visual service is located twice, and each type
 * check runs on its own. Grids get color schemes only when the service is the DataStream
 * implementation. Editors get themed only when the service also supplies theme colors.
 */
using System.Windows.Controls;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using DataStream.WPFGUI.Services;
using WelmeLio.Core.WPFGUI.Theming.Interface;
using System.Diagnostics.CodeAnalysis;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Helper;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Panels;

[SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
public partial class DataPreviewDual : UserControl
{
	public DataPreviewDual()
	{
		InitializeComponent();

		if (ZoneApplication.Current.Services.Locate<IAppVisualService>() is DataStreamAppVisualService appVisualService)
		{
			// Both grids get a scheme built on a transparent base color, so the source and target
			// sides look alike.
			gridViewSource.ColorScheme = appVisualService.CreateColorSchema(System.Windows.Media.Colors.Transparent)!;
			gridViewTarget.ColorScheme = appVisualService.CreateColorSchema(System.Windows.Media.Colors.Transparent)!;
		}

		if (ZoneApplication.Current.Services.Locate<IAppVisualService>() is IThemeColorSupplier themeSupplier)
		{
			// A theme color that is not found falls back to the default value of its type through
			// GetValueOrDefault.
			ThemeHelper.ApplyTheme(textEditorSource, 
			                       themeSupplier.DarkMode, 
			                       themeSupplier.GetThemeColor("Background").GetValueOrDefault(),  
			                       themeSupplier.GetThemeColor("Foreground").GetValueOrDefault(),  
			                       themeSupplier.GetThemeColor("Gray.S05").GetValueOrDefault());
			ThemeHelper.ApplyTheme(textEditorTarget,
			                       themeSupplier.DarkMode, 
			                       themeSupplier.GetThemeColor("Background").GetValueOrDefault(),  
			                       themeSupplier.GetThemeColor("Foreground").GetValueOrDefault(),  
			                       themeSupplier.GetThemeColor("Gray.S05").GetValueOrDefault());
		}
	}
}
