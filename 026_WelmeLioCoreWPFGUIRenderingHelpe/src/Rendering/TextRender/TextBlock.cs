/*
 * Lays out styled text with SkiaSharp and draws it. AddText turns each style into a Span that owns
 * its own SKPaint. Every setter, AddText and Clear marks the layout stale. Reading a measurement,
 * FontRuns or calling Paint reruns Layout. Layout cuts each span at '\n', fills Lines through
 * BreakText, and leaves it to EndLine to close each line and apply MaxLines, MaxHeight and the
 * ellipsis. Paint then draws the finished lines, with optional end alignment and span backgrounds.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace WelmeLio.Core.WPFGUI.Rendering.TextRender
{
    /// <summary>
    /// Lays out styled text into lines, wrapping at MaxWidth (when set), stopping at MaxLines or
    /// MaxHeight, and ending a cut-off last line with an ellipsis when EllipsisEnabled.
    /// </summary>
    public class TextBlock
    {
        private const string ELLIPSIS = "\u2026";

        /// <summary>
        /// Spans own their SKPaint objects, which Clear disposes.
        /// </summary>
        private readonly List<Span> _spans = new List<Span>();
        private readonly List<Line> _lines = new List<Line>();
        /// <summary>
        /// Every run of every kept line, in layout order, including an ellipsis run; kept in step
        /// with the runs of _lines.
        /// </summary>
        private readonly List<FontRun> _fontRuns = new List<FontRun>();
        private bool _layoutValid;
        private bool _truncated;
        private float _measuredWidth;
        private float _measuredHeight;
        private float? _maxWidth;
        private float? _maxHeight;
        private int? _maxLines;
        private bool _ellipsisEnabled = true;

        public float? MaxWidth { get => _maxWidth; set { _maxWidth = value; _layoutValid = false; } }
        public float? MaxHeight { get => _maxHeight; set { _maxHeight = value; _layoutValid = false; } }
        public int? MaxLines { get => _maxLines; set { _maxLines = value; _layoutValid = false; } }
        public bool EllipsisEnabled { get => _ellipsisEnabled; set { _ellipsisEnabled = value; _layoutValid = false; } }
        public TextAlignment Alignment { get; set; }

        public float MeasuredWidth { get { Layout(); return _measuredWidth; } }
        public float MeasuredHeight { get { Layout(); return _measuredHeight; } }

        /// <summary>
        /// True when some text did not fit the limits.
        /// </summary>
        public bool Truncated { get { Layout(); return _truncated; } }

        public IReadOnlyList<FontRun> FontRuns { get { Layout(); return _fontRuns; } }

        /// <summary>
        /// The paints are disposed because each span owns its paint and nothing else holds it.
        /// </summary>
        public void Clear()
        {
            foreach (var span in _spans)
                span.Paint.Dispose();
            _spans.Clear();
            _layoutValid = false;
        }

        /// <summary>
        /// Adds text in the style as it is now; later changes to the style don't reach it.
        /// </summary>
        public void AddText(string text, Style style)
        {
            // A fresh paint is built per call, so the span keeps the style's values as they are
            // now.
            var fontStyle = new SKFontStyle(style.FontWeight, (int)style.FontWidth, style.FontItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
            var paint = new SKPaint
            {
                Typeface = SKTypeface.FromFamilyName(style.FontFamily, fontStyle),
                TextSize = style.FontSize,
                Color = style.TextColor,
                IsAntialias = true
            };
            // Null text is stored as an empty string, so Layout can index it.
            _spans.Add(new Span(text ?? string.Empty, paint, style.BackgroundColor));
            _layoutValid = false;
        }

        public void Paint(SKCanvas canvas, SKPoint position, TextPaintOptions options)
        {
            Layout();
            float areaWidth = _maxWidth ?? _measuredWidth;
            foreach (var line in _lines)
            {
                float x = position.X + (Alignment == TextAlignment.End ? areaWidth - line.Width : 0);
                float baseline = position.Y + line.Top + line.Ascent;
                foreach (var run in line.Runs)
                {
                    SKPaint paint = run.Span.Paint;
                    // These options overwrite the span's own paint on each call, so they stay set
                    // on it afterwards.
                    paint.IsAntialias = options.Edging != SKFontEdging.Alias;
                    paint.LcdRenderText = options.Edging == SKFontEdging.SubpixelAntialias;
                    paint.SubpixelText = options.SubpixelPositioning;
                    paint.HintingLevel = (SKPaintHinting)(int)options.Hinting;
                    // The background covers the whole line height behind the run, not only the
                    // glyphs.
                    if (run.Span.Background.Alpha != 0)
                    {
                        using (var background = new SKPaint { Color = run.Span.Background, Style = SKPaintStyle.Fill })
                            canvas.DrawRect(SKRect.Create(x + run.X, position.Y + line.Top, run.Width, line.Height), background);
                    }
                    canvas.DrawText(run.Text, x + run.X, baseline, paint);
                }
            }
        }

        private void Layout()
        {
            if (_layoutValid)
                return;
            _layoutValid = true;
            _lines.Clear();
            _fontRuns.Clear();
            _truncated = false;

            var line = new Line();
            int textOffset = 0;
            bool stopped = false;
            foreach (var span in _spans)
            {
                string text = span.Text;
                int pos = 0;
                // The <= lets an empty span, or the empty tail after a final '\n', go through once
                // and add nothing.
                while (!stopped && pos <= text.Length)
                {
                    int lineEnd = text.IndexOf('\n', pos);
                    int pieceEnd = lineEnd < 0 ? text.Length : lineEnd;
                    int pieceLength = pieceEnd - pos;
                    // A "\r\n" ending drops the '\r' from the piece.
                    if (pieceLength > 0 && text[pieceEnd - 1] == '\r')
                        pieceLength--;

                    // Fill lines with the piece until it is used up.
                    int used = 0;
                    do
                    {
                        // Room left on the current line; with no MaxWidth a whole piece fits.
                        float room = _maxWidth.HasValue ? _maxWidth.Value - line.Width : float.MaxValue;
                        string rest = text.Substring(pos + used, pieceLength - used);
                        int count = rest.Length == 0 ? 0 : (int)span.Paint.BreakText(rest, room, out _);
                        if (count < rest.Length)
                        {
                            // Break after the last space that fits; a word longer than a whole line is split.
                            int space = rest.LastIndexOf(' ', Math.Max(count - 1, 0), Math.Max(count, 0));
                            // A space at index 0 does not count as a break, so the line keeps
                            // whatever BreakText allowed and the word is split.
                            if (space > 0)
                                count = space + 1;
                            else if (count == 0 && line.Runs.Count == 0)
                                count = 1;
                        }
                        if (count > 0)
                            line.Add(span, textOffset + pos + used, rest.Substring(0, count), _fontRuns);
                        used += count;
                        if (used < pieceLength)
                        {
                            if (!EndLine(ref line, span))
                            {
                                stopped = true;
                                break;
                            }
                        }
                    } while (used < pieceLength);

                    if (stopped)
                        break;
                    if (lineEnd < 0)
                        break;
                    pos = lineEnd + 1;
                    // A newline closes the line; when that is refused, the layout counts as
                    // truncated only if this span still has text after the newline.
                    if (!EndLine(ref line, span))
                    {
                        stopped = true;
                        _truncated |= pos < text.Length;
                    }
                }
                textOffset += text.Length;
                if (stopped)
                    break;
            }
            // The last open line is closed without limit checks; with no text at all one empty
            // line is still made, using the last span's metrics if any.
            if (!stopped && (line.Runs.Count > 0 || _lines.Count == 0))
                EndLine(ref line, _spans.Count > 0 ? _spans[_spans.Count - 1] : null, true);

            // Width is the widest line and height the bottom of the last line.
            _measuredWidth = 0;
            _measuredHeight = 0;
            foreach (var done in _lines)
            {
                _measuredWidth = Math.Max(_measuredWidth, done.Width);
                _measuredHeight = done.Top + done.Height;
            }
        }

        /// <summary>
        /// Closes the current line. False when no further line may follow; the text left over is then
        /// cut off (with an ellipsis when enabled).
        /// </summary>
        private bool EndLine(ref Line line, Span span, bool last = false)
        {
            // Measuring with the span gives a line with no runs the height of that span's font.
            line.Measure(span);
            float top = _lines.Count == 0 ? 0 : _lines[_lines.Count - 1].Top + _lines[_lines.Count - 1].Height;
            line.Top = top;
            // The first line is always kept even when taller than MaxHeight; a later overflowing
            // line is dropped and its runs leave _fontRuns.
            if (_maxHeight.HasValue && _lines.Count > 0 && top + line.Height > _maxHeight.Value)
            {
                _truncated = true;
                RemoveRuns(line);
                return false;
            }
            _lines.Add(line);
            if (last)
                return true;
            if ((_maxLines.HasValue && _lines.Count >= _maxLines.Value) ||
                (_maxHeight.HasValue && top + 2 * line.Height > _maxHeight.Value))
            {
                _truncated = true;
                // The ellipsis goes on the line just kept, drawn with the paint of the span being
                // laid out.
                if (_ellipsisEnabled && span != null)
                    line.AddEllipsis(span, _maxWidth, _fontRuns);
                return false;
            }
            line = new Line();
            return true;
        }

        private void RemoveRuns(Line line)
        {
            foreach (var run in line.Runs)
                _fontRuns.Remove(run);
        }

        internal sealed class Span
        {
            public Span(string text, SKPaint paint, SKColor background)
            {
                Text = text;
                Paint = paint;
                Background = background;
            }

            public string Text { get; }
            public SKPaint Paint { get; }
            public SKColor Background { get; }
        }

        /// <summary>
        /// Runs record their X offset as the line width at the moment they were added.
        /// </summary>
        private sealed class Line
        {
            public List<FontRun> Runs { get; } = new List<FontRun>();
            public float Width { get; private set; }
            public float Top { get; set; }
            public float Ascent { get; private set; }
            public float Height { get; private set; }

            public void Add(Span span, int start, string text, List<FontRun> fontRuns)
            {
                float width = span.Paint.MeasureText(text);
                var run = new FontRun(FontRunKind.Text, text, start, text.Length, Width, width, span);
                Runs.Add(run);
                fontRuns.Add(run);
                Width += width;
                Measure(span);
            }

            public void Measure(Span span)
            {
                if (span == null)
                    return;
                span.Paint.GetFontMetrics(out SKFontMetrics metrics);
                // Skia reports ascent as negative, so it is negated; the line takes the largest
                // ascent and height of any span on it.
                Ascent = Math.Max(Ascent, -metrics.Ascent);
                Height = Math.Max(Height, -metrics.Ascent + metrics.Descent + metrics.Leading);
            }

            /// <summary>
            /// Ends the line with an ellipsis, dropping characters from its end until it fits.
            /// </summary>
            public void AddEllipsis(Span span, float? maxWidth, List<FontRun> fontRuns)
            {
                float ellipsisWidth = span.Paint.MeasureText(ELLIPSIS);
                // Each pass removes one character: the last run is taken off and re-added one
                // character shorter, until the text plus ellipsis fits MaxWidth or no runs are
                // left.
                while (maxWidth.HasValue && Runs.Count > 0 && Width + ellipsisWidth > maxWidth.Value)
                {
                    FontRun lastRun = Runs[Runs.Count - 1];
                    Runs.RemoveAt(Runs.Count - 1);
                    fontRuns.Remove(lastRun);
                    Width -= lastRun.Width;
                    if (lastRun.Length > 1)
                        Add(lastRun.Span, lastRun.Start, lastRun.Text.Substring(0, lastRun.Length - 1), fontRuns);
                }
                // The ellipsis run has start and length 0, so it maps to no characters of the
                // source text.
                var ellipsis = new FontRun(FontRunKind.Ellipsis, ELLIPSIS, 0, 0, Width, ellipsisWidth, span);
                Runs.Add(ellipsis);
                fontRuns.Add(ellipsis);
                Width += ellipsisWidth;
            }
        }
    }
}
