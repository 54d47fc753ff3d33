using SkiaSharp;

namespace WelmeLio.Core.WPFGUI.Rendering.TextRender
{
    public enum TextAlignment
    {
        Start,
        End
    }

    public enum FontRunKind
    {
        Text,
        Ellipsis
    }

    /// <summary>
    /// How a run of text looks.
    /// </summary>
    public class Style
    {
        public string FontFamily { get; set; } = "Segoe UI";
        public float FontSize { get; set; } = 12;
        public bool FontItalic { get; set; }
        public int FontWeight { get; set; } = 400;
        public SKFontStyleWidth FontWidth { get; set; } = SKFontStyleWidth.Normal;
        public SKColor TextColor { get; set; } = SKColors.Black;
        public SKColor BackgroundColor { get; set; } = SKColors.Transparent;
    }

    /// <summary>
    /// How glyphs are rasterised when a block is painted.
    /// </summary>
    public class TextPaintOptions
    {
        public SKFontEdging Edging { get; set; } = SKFontEdging.Antialias;
        public bool SubpixelPositioning { get; set; }
        public SKFontHinting Hinting { get; set; } = SKFontHinting.Normal;
    }

    /// <summary>
    /// A piece of one laid-out line: characters of the block's text (Start, Length) or the ellipsis.
    /// </summary>
    public class FontRun
    {
        internal FontRun(FontRunKind runKind, string text, int start, int length, float x, float width, TextBlock.Span span)
        {
            RunKind = runKind;
            Text = text;
            Start = start;
            Length = length;
            X = x;
            Width = width;
            Span = span;
        }

        public FontRunKind RunKind { get; }
        public int Start { get; }
        public int Length { get; }
        public float X { get; internal set; }
        public float Width { get; }

        internal string Text { get; }
        internal TextBlock.Span Span { get; }
    }
}
