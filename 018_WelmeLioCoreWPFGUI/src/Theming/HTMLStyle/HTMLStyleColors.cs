/*
 * Exposes the font settings and named colours that an HTML stylesheet needs. Each colour is
 * fetched from an IThemeColorSupplier by key at the moment its property is read, and nothing is
 * cached. Font family, font size and body margin are plain settable values whose defaults are set
 * in the constructor. Several properties read the same key, so H1, LinkHover, ScrollArrow and
 * ScrollThumbBorder all report the AccentBase colour.
 */
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Theming.Interface;

namespace WelmeLio.Core.WPFGUI.Theming.HTMLStyle
{
    public class HTMLStyleColors
    {
        private readonly IThemeColorSupplier _visualService;

        public HTMLStyleColors(IThemeColorSupplier visualService)
        {
            this._visualService = visualService;
            // Defaults: ThemedStyle emits the body margin of 10 as px and the font size of 11 as
            // pt.
            this.BodyMargin = 10d;
            this.FontFamily = "Arial, Helvetica, sans-serif";
            this.FontSize = 11d;
        }

        public double BodyMargin { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// Returns whatever Color? the supplier gives for the key. ThemedStyle's template names
        /// these properties in tokens such as {Background}, so renaming a property here means
        /// changing the matching token too.
        /// </summary>
        public Color? Background { get { return _visualService.GetThemeColor("Background"); } }
        public Color? Foreground { get { return _visualService.GetThemeColor("Foreground"); } }
        public Color? Accent { get { return _visualService.GetThemeColor("AccentBase"); } }
        public Color? ScrollArrow { get { return _visualService.GetThemeColor("AccentBase"); } }
        /// <summary>
        /// Accent.S09 and the Gray.Sxx keys below are shade names looked up in the supplier, not
        /// computed here.
        /// </summary>
        public Color? ScrollThumb { get { return _visualService.GetThemeColor("Accent.S09"); } }
        public Color? ScrollThumbBorder { get { return _visualService.GetThemeColor("AccentBase"); } }
        public Color? H1 { get { return _visualService.GetThemeColor("AccentBase"); } }
        public Color? HX { get { return _visualService.GetThemeColor("Accent.S02"); } }
        public Color? Link { get { return _visualService.GetThemeColor("Foreground"); } }
        public Color? LinkHover { get { return _visualService.GetThemeColor("AccentBase"); } }
        public Color? BlockFore { get { return _visualService.GetThemeColor("Foreground"); } }
        public Color? BlockBack { get { return _visualService.GetThemeColor("Gray.S10"); } }
        public Color? BlockBorder { get { return _visualService.GetThemeColor("Gray.S01"); } }
        public Color? PreFore { get { return _visualService.GetThemeColor("Gray.S01"); } }
        public Color? PreBack { get { return _visualService.GetThemeColor("Gray.S10"); } }
        public Color? PreBorder { get { return _visualService.GetThemeColor("Gray.S08"); } }
        public Color? QuoteFore { get { return _visualService.GetThemeColor("Gray.S01"); } }
        public Color? QuoteBack { get { return _visualService.GetThemeColor("Gray.S10"); } }
        public Color? QuoteBorder { get { return _visualService.GetThemeColor("Gray.S08"); } }
        public Color? Muted { get { return _visualService.GetThemeColor("Gray.S04"); } }
        public Color? Hairline { get { return _visualService.GetThemeColor("Gray.S08"); } }
        public Color? Surface { get { return _visualService.GetThemeColor("Gray.S10"); } }
    }
}
