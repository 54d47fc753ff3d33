/*
 * Lets an ITextHighlighter colour the editor. For each document line, the transform asks the
 * highlighter for ranges between the line's start and end offsets, and the highlighter reports
 * each range through Paint. Paint sets that brush as the background of the text in the range.
 * Ranges with no brush, or with an end not after their start, are ignored.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Interface;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Model
{
    public class DocumentHighlightTransform : DocumentColorizingTransformer
    {
        private readonly ITextHighlighter _highlighter;

        public DocumentHighlightTransform(ITextHighlighter highlighter)
        {
            _highlighter = highlighter;
        }

        protected override void ColorizeLine(DocumentLine line)
        {
            if (_highlighter == null || line == null)
                return;

            _highlighter.ColorizeLine(line.Offset, line.EndOffset, Paint);
        }

        private void Paint(int start, int end, Brush brush)
        {
            if (brush == null || end <= start)
                return;

            // The offsets are document offsets, passed unchanged to ChangeLinePart.
            ChangeLinePart(start, end, element => Apply(element, brush));
        }

        private static void Apply(VisualLineElement element, Brush brush)
        {
            element.TextRunProperties.SetBackgroundBrush(brush);
        }
    }
}
