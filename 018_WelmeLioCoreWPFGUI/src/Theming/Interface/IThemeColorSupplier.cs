/*
 * Supplies a dark-mode flag and looks up theme colors by name; null means no color.
 */
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Theming.Interface
{
    public interface IThemeColorSupplier
    {
        bool DarkMode { get; }

        Color? GetThemeColor(string name);
    }
}
