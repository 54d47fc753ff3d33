/*
 * Draws wavy underlines under text that an ITextMarker reports as Spelling. For each visual line,
 * Draw asks the marker for ranges between the first document line's offset and the last document
 * line's end offset, and the marker reports them through a callback. Ranges of other kinds are
 * dropped. Spelling ranges are clamped to the document, turned into rectangles by
 * BackgroundGeometryBuilder, and a zigzag is stroked along the bottom of each rectangle. Each
 * renderer resolves its pen once, when it is constructed.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Interface;
using System;
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Model
{
    public class DocumentMarkerRenderer : IBackgroundRenderer
    {
        private readonly ITextMarker _marker;
        private readonly Pen _pen;

        public DocumentMarkerRenderer(ITextMarker marker)
        {
            _marker = marker;
            _pen = ReadPen();
        }

        public KnownLayer Layer
        {
            // Drawn in the caret layer, which MVVMTextEditor invalidates whenever lines are
            // rebuilt or the view scrolls.
            get { return KnownLayer.Caret; }
        }

        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (_marker == null || textView == null || drawingContext == null)
                return;
            // Rectangles can only be found from current visual lines, so nothing is drawn until
            // they are valid.
            if (!textView.VisualLinesValid)
                return;
            if (textView.VisualLines == null || textView.VisualLines.Count == 0)
                return;

            for (int i = 0; i < textView.VisualLines.Count; i++)
            {
                VisualLine line = textView.VisualLines[i];
                if (line == null || line.FirstDocumentLine == null || line.LastDocumentLine == null)
                    continue;

                _marker.MarkLine(line.FirstDocumentLine.Offset, line.LastDocumentLine.EndOffset,
                    (start, end, kind) => Paint(textView, drawingContext, start, end, kind));
            }
        }

        private void Paint(TextView textView, DrawingContext drawingContext, int start, int end, TextMarkerKind kind)
        {
            if (kind != TextMarkerKind.Spelling)
                return;

            DrawSpelling(textView, drawingContext, start, end);
        }

        private void DrawSpelling(TextView textView, DrawingContext drawingContext, int start, int end)
        {
            if (end <= start || textView.Document == null)
                return;

            // Clamps the range to the document. For example, with 50 characters, a range from -2
            // to 60 becomes 0 to 50; a range lying wholly outside the document ends up empty and
            // is skipped.
            if (start < 0)
                start = 0;
            if (end > textView.Document.TextLength)
                end = textView.Document.TextLength;
            if (end <= start)
                return;

            MarkerSegment marker = new MarkerSegment(start, end - start);
            foreach (Rect rect in BackgroundGeometryBuilder.GetRectsForSegment(textView, marker))
            {
                // Rectangles one pixel wide or less, or with no height, get no wave.
                if (rect.Width <= 1 || rect.Height <= 0)
                    continue;

                DrawWave(drawingContext, rect);
            }
        }

        private void DrawWave(DrawingContext drawingContext, Rect rect)
        {
            double left = rect.Left;
            double right = rect.Right;
            // The wave sits one pixel above the rounded bottom of the rectangle and rises 2 pixels
            // at its peaks.
            double baseline = Math.Round(rect.Bottom) - 1;
            if (right - left < 1)
                return;

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(left, baseline), false, false);

                double x = left;
                bool high = true;
                // Steps right in 3-pixel segments, alternating between peak and baseline, and
                // clips the last step at the right edge. For example, with left 10 and right 17
                // the points are (10, base), (13, base-2), (16, base) and (17, base-2).
                while (x < right)
                {
                    double next = x + 3;
                    if (next > right)
                        next = right;

                    context.LineTo(new Point(next, high ? baseline - 2 : baseline), true, false);
                    x = next;
                    high = !high;
                }
            }
            // Freezing makes the finished geometry unmodifiable before it is drawn.
            geometry.Freeze();

            drawingContext.DrawGeometry(null, _pen, geometry);
        }

        private static Pen ReadPen()
        {
            // IndianRed is used unless the application defines a Brush resource under this key.
            Brush brush = Brushes.IndianRed;

            if (Application.Current != null)
            {
                Brush resource = Application.Current.TryFindResource("MarkdownEdit.Brushes.Text.Spelling") as Brush;
                if (resource != null)
                    brush = resource;
            }

            Pen pen = new Pen(brush, 1);
            if (pen.CanFreeze)
                pen.Freeze();

            return pen;
        }

        /// <summary>
        /// A minimal fixed segment, enough to ask BackgroundGeometryBuilder for a range's
        /// rectangles; EndOffset is computed as offset plus length.
        /// </summary>
        private sealed class MarkerSegment : ISegment
        {
            private readonly int _offset;
            private readonly int _length;

            public MarkerSegment(int offset, int length)
            {
                _offset = offset;
                _length = length;
            }

            public int Offset
            {
                get { return _offset; }
            }

            public int Length
            {
                get { return _length; }
            }

            public int EndOffset
            {
                get { return _offset + _length; }
            }
        }
    }
}
