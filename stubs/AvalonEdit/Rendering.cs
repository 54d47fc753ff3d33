// Stands in for AvalonEdit (NuGet, not served here): the text view and its rendering hooks (transformers,
// background renderers, visual lines), members the code calls only.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public enum KnownLayer
    {
        Caret
    }

    public interface ITextRunConstructionContext
    {
    }

    public interface IVisualLineTransformer
    {
    }

    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }

        void Draw(TextView textView, DrawingContext drawingContext);
    }

    public class VisualLineElementTextRunProperties
    {
        public Brush BackgroundBrush { get; private set; }

        public void SetBackgroundBrush(Brush brush)
        {
            BackgroundBrush = brush;
        }
    }

    public class VisualLineElement
    {
        public VisualLineElementTextRunProperties TextRunProperties { get; } = new VisualLineElementTextRunProperties();
    }

    public class VisualLine
    {
        public VisualLine(DocumentLine firstDocumentLine, DocumentLine lastDocumentLine)
        {
            FirstDocumentLine = firstDocumentLine;
            LastDocumentLine = lastDocumentLine;
        }

        public DocumentLine FirstDocumentLine { get; }
        public DocumentLine LastDocumentLine { get; }
    }

    /// <summary>
    /// Colours parts of each document line; a derived class calls ChangeLinePart from ColorizeLine.
    /// </summary>
    public abstract class DocumentColorizingTransformer : IVisualLineTransformer
    {
        protected abstract void ColorizeLine(DocumentLine line);

        /// <summary>
        /// Here the action gets one new element that is tied to no line and never drawn. AvalonEdit
        /// calls it for each element of the current visual line within the range, splitting
        /// elements at the range's ends.
        /// </summary>
        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualLineElement> action)
        {
            if (endOffset > startOffset)
                action(new VisualLineElement());
        }
    }

    public class TextView : FrameworkElement
    {
        private readonly Canvas _layers = new Canvas();

        public event EventHandler VisualLinesChanged;

        public event EventHandler ScrollOffsetChanged;

        public TextDocument Document { get; set; }

        public Brush LinkTextForegroundBrush { get; set; }
        public Brush LinkTextBackgroundBrush { get; set; }
        public bool LinkTextUnderline { get; set; }
        public Brush NonPrintableCharacterBrush { get; set; }

        public IList<IVisualLineTransformer> LineTransformers { get; } = new List<IVisualLineTransformer>();

        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();

        public UIElementCollection Layers => _layers.Children;

        /// <summary>
        /// This is never set true here, VisualLines stays empty, and the listed transformers and
        /// renderers are never run. AvalonEdit builds visual lines and runs both when it renders.
        /// </summary>
        public bool VisualLinesValid { get; private set; }

        public ReadOnlyCollection<VisualLine> VisualLines { get; private set; } = new ReadOnlyCollection<VisualLine>(new List<VisualLine>());

        public void Redraw()
        {
            VisualLinesValid = false;
            InvalidateVisual();
            VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class BackgroundGeometryBuilder
    {
        /// <summary>
        /// The rectangles a segment covers on screen; none while the view has no laid-out lines.
        /// </summary>
        public static IEnumerable<Rect> GetRectsForSegment(TextView textView, ISegment segment)
        {
            yield break;
        }
    }
}
