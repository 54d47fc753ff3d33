using System;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Interface
{
    /// <summary>
    /// Gives the background brushes for the ranges of one line of text (offsets start to end).
    /// </summary>
    public interface ITextHighlighter
    {
        void ColorizeLine(int lineStart, int lineEnd, Action<int, int, Brush> paint);
    }

    /// <summary>
    /// Gives the marked ranges (such as misspellings) within one line of text (offsets start to end).
    /// </summary>
    public interface ITextMarker
    {
        void MarkLine(int lineStart, int lineEnd, Action<int, int, TextMarkerKind> mark);
    }
}
