/*
 * Holds shared converter instances that XAML can reference statically instead of declaring them as
 * resources. The two visibility converters differ only in what false becomes: Collapsed frees the
 * layout space, and Hidden keeps it.
 */
using WelmeLio.Core.WPFGUI.Enhancements.Converter.Visual;

namespace WelmeLio.Core.WPFGUI.Enhancements.Converter
{
	public static class StaticConverters
	{
		public static readonly BoolToVisibleConverter BoolToVisibleConverterCollapse = new BoolToVisibleConverter { Collapse = true };
		public static readonly BoolToVisibleConverter BoolToVisibleConverterHide = new BoolToVisibleConverter { Collapse = false };
		public static readonly ThicknessLeftConverter ThicknessLeftConverter = new ThicknessLeftConverter();
		public static readonly ThicknessRightConverter ThicknessRightConverter = new ThicknessRightConverter();
		public static readonly ObjectToImageConverter ObjectToImageConverter = new ObjectToImageConverter();
	}
}
