/*
 * Static padding and corner-radius values for control styling, with button thickness and rounding
 * variants built from them.
 */
using System.Windows;

namespace WelmeLio.Core.WPFGUI.Extras;

public static class SharedProperties
{
    public static double ControlCorderRadius = 3;
    public static double ControlPadding = 3;
    /// <summary>
    /// Built once when the class initializes, so assigning ControlPadding or ControlCorderRadius
    /// later leaves this and the roundings below unchanged.
    /// </summary>
    public static Thickness ButtonPadding = new(ControlPadding, ControlPadding, ControlPadding, ControlPadding);
    public static CornerRadius ButtonRoundingLeft = new(ControlCorderRadius, 0, 0, ControlCorderRadius);
    public static CornerRadius ButtonRoundingRight = new(0, ControlCorderRadius, ControlCorderRadius, 0);
    public static CornerRadius ButtonRounding = new(ControlCorderRadius, ControlCorderRadius, ControlCorderRadius,
        ControlCorderRadius);
}
