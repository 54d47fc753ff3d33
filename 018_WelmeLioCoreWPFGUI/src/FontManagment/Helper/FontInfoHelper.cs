using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.FontManagment.Model;

namespace WelmeLio.Core.WPFGUI.FontManagment.Helper;

/// <summary>
/// Extension helpers that move font settings between FontInfo and WPF elements, converting between
/// points and scaled pixels.
/// </summary>
public static class FontInfoHelper
{
    #region Methods

    /// <summary>
    /// Returns a constructed string describing the font
    /// </summary>
    public static string ToDescription(this FontInfo ttf)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(ttf.Family.Source);
        sb.Append(", ");
        sb.Append(ttf.Size);
        sb.Append("pt");
        // Normal style and weight are left out, so a plain font reads like "Arial, 12pt" and a
        // styled one like "Arial, 12pt, Italic, Bold".
        if (!ttf.Style.Equals(FontStyles.Normal))
        {
            sb.Append(", ");
            sb.Append(ttf.Style.ToString());
        }

        if (!ttf.Weight.Equals(FontWeights.Normal))
        {
            sb.Append(", ");
            sb.Append(ttf.Weight.ToString());
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns a constructed string describing the typeface
    /// </summary>
    public static string TypefaceToString(FamilyTypeface ttf)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(ttf.Stretch.ToString());
        sb.Append("-");
        sb.Append(ttf.Weight.ToString());
        sb.Append("-");
        sb.Append(ttf.Style.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Applies FontInfo to a Control
    /// </summary>
    public static void ApplyFont(this Control control, FontInfo font)
    {
        control.FontFamily = font.Family;
        //Convert the Font Points Size to the Font Pixels Size
        control.FontSize = PointsToPixels(font.Size, DPI) * FontScale();
        control.FontStyle = font.Style;
        control.FontStretch = font.Stretch;
        control.FontWeight = font.Weight;
    }

    /// <summary>
    /// Gets the with font height scaling a control's font info
    /// </summary>
    public static FontInfo GetControlFont(this Control control)
    {
        //Convert the Font Points Size to the Font Pixels Size
        FontInfo info = new FontInfo("Calibri")
        {
            Family = control.FontFamily,
            Size = PixelsToPoints(control.FontSize, DPI) / FontScale(),
            Style = control.FontStyle,
            Stretch = control.FontStretch,
            Weight = control.FontWeight
        };
        // Size undoes ApplyFont (20 px with scale 1.25 gives 12 pt back). The family passed to the
        // constructor is replaced by the control's family in the initializer.
        return info;
    }

    /// <summary>
    /// Applies FontInfo to a Text Element, like TextBlock, Inline, Paragraph, etc.
    /// </summary>
    public static void ApplyFont(this DependencyObject control, FontInfo font)
    {
        // A Control argument binds to the Control overload; this one serves text elements.
        // SetCurrentValue changes the effective value without removing a binding or style on the
        // property.
        control.SetCurrentValue(TextElement.FontFamilyProperty, font.Family);
        //Convert the Font Points Size to the Font Pixels Size
        control.SetCurrentValue(TextElement.FontSizeProperty,
            PointsToPixels(font.Size, DPI) * FontScale());
        control.SetCurrentValue(TextElement.FontStyleProperty, font.Style);
        control.SetCurrentValue(TextElement.FontStretchProperty, font.Stretch);
        control.SetCurrentValue(TextElement.FontWeightProperty, font.Weight);
    }

    /// <summary>
    /// Converts from Points to Pixels
    /// </summary>
    /// <param name="points">the points</param>
    /// <param name="dpiY">the dpi</param>
    /// <returns>the converted pixel value</returns>
    public static double PointsToPixels(double points, double dpiY)
    {
        // 12 * 96 / 72 = 16. Because these are doubles, a dpiY of zero gives infinity or NaN
        // instead of throwing.
        return (points * dpiY) / PointsToInches;
    }
    /// <summary>
    /// Converts from Pixels to Points
    /// </summary>
    /// <param name="pixels">the pixels</param>
    /// <param name="dpiY">the dpi</param>
    /// <returns>the converted points value</returns>
    public static double PixelsToPoints(double pixels, double dpiY)
    {
        // Inverse of PointsToPixels: 16 * 72 / 96 = 12.
        return (pixels * PointsToInches) / dpiY;
    }

    #endregion

    /// <summary>
    /// System Fonts Sizes Calculator for downsamling calcuations
    /// </summary>
    public static double FontScale()
    {
        // Ratio of the system message font size to WPF's default of 12. It is 1.0 when the system
        // uses 12, so the size is unchanged.
        return SystemFonts.MessageFontSize / DefaultFontSize;
    }

    #region Constants

    /// <summary>
    /// 96 dpi constant - WPF treats device independent pixels as 
    /// 96 dpi and that is where 1.333f comes from :
    /// 96dpi / 72 ppi = 1.333f;
    /// </summary>
    private const double DPI = 96;

    /// <summary>
    /// 72 points per inch constant.
    /// </summary>
    private const double PointsToInches = 72;

    /// <summary>
    /// Default Font Size, which is the size in WPF if no one defines the size.
    /// </summary>
    private const double DefaultFontSize = 12;

    #endregion
}
