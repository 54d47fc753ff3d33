/*
 * Defines an attached FontInfo property that pushes a scaled font onto an element. Setting it
 * through the property system runs OnFontInfoChanged, which applies family, style, stretch, weight
 * and a pixel size of points times 96/72 times the system font scale; the accessors instead read
 * and write the control's own font properties.
 */
using System.Windows;
using System.Windows.Controls;
using WelmeLio.Core.WPFGUI.FontManagment.Helper;
using WelmeLio.Core.WPFGUI.FontManagment.Model;

namespace WelmeLio.Core.WPFGUI.FontManagment.AttachedProperties;

// ReSharper disable once InconsistentNaming
// ReSharper disable once UnusedType.Global
public static class FontPropertiesScaled
{
    // Using a DependencyProperty as the backing store for FontInfo.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty FontInfoProperty = DependencyProperty.RegisterAttached(
        "FontInfo",
        typeof(FontInfo),
        typeof(FontPropertiesScaled),
        new PropertyMetadata(OnFontInfoChanged));

    public static FontInfo? GetFontInfo(DependencyObject dependencyObject)
    {
        if (dependencyObject is Control control)
        {
            return control.GetControlFont();
        }

        return null;
    }

    public static void SetFontInfo(DependencyObject dependencyObject, FontInfo value)
    {
        if (dependencyObject is Control control)
        {
            control.ApplyFont(value);
        }
    }

    private static void OnFontInfoChanged(DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs e)
    {
        // A null or non-FontInfo value, such as clearing the property, leaves the current font
        // unchanged.
        if (e.NewValue is not FontInfo info) return;
        dependencyObject.ApplyFont(info);
    }
}
