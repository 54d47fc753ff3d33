/*
 * Shared converter instances that XAML can reference with x:Static instead of declaring a resource
 * in each view.
 */
namespace WelmeLio.Core.WPFGUI.Command.Converter
{
    public static class StaticCommandConverters
    {
        public static readonly CommandToImageSmallConverter CommandToImageSmallConverter = new CommandToImageSmallConverter();
        public static readonly CommandToImageLargeConverter CommandToImageLargeConverter = new CommandToImageLargeConverter();
        public static readonly CommandToToolTipConverter CommandToToolTipConverter = new CommandToToolTipConverter();
    }
}
