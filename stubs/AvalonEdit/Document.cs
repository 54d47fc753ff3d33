// Stands in for AvalonEdit (NuGet, not served here): the document model (TextDocument, lines, locations, segments),
// members the code calls only.
using System;
using System.IO;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public struct TextLocation
    {
        public static readonly TextLocation Empty = new TextLocation(0, 0);

        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }

    public class DocumentLine : ISegment
    {
        internal DocumentLine(int lineNumber, int offset, int length)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
        }

        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int EndOffset => Offset + Length;
    }

    public class DocumentChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The text, with offsets and 1-based line/column locations as AvalonEdit counts them.
    /// </summary>
    public class TextDocument
    {
        private string _text = string.Empty;

        public event EventHandler<DocumentChangeEventArgs> Changed;

        public event EventHandler TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                // Null becomes empty here, whereas AvalonEdit throws ArgumentNullException.
                _text = value ?? string.Empty;
                Changed?.Invoke(this, new DocumentChangeEventArgs());
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => _text.Length;

        public TextReader CreateReader() => new StringReader(_text);

        public DocumentLine GetLineByOffset(int offset)
        {
            int lineStart = 0, lineNumber = 1;
            // Only "\n" counts as a break here, so a lone "\r" ends a line's text without starting
            // a new line. AvalonEdit also treats "\r" as a break.
            for (int i = 0; i < offset && i < _text.Length; i++)
            {
                if (_text[i] == '\n')
                {
                    lineStart = i + 1;
                    lineNumber++;
                }
            }
            int lineEnd = lineStart;
            while (lineEnd < _text.Length && _text[lineEnd] != '\r' && _text[lineEnd] != '\n')
                lineEnd++;
            return new DocumentLine(lineNumber, lineStart, lineEnd - lineStart);
        }

        public TextLocation GetLocation(int offset)
        {
            DocumentLine line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public int GetOffset(int line, int column)
        {
            int offset = 0;
            for (int lineNumber = 1; lineNumber < line && offset < _text.Length; offset++)
            {
                if (_text[offset] == '\n')
                    lineNumber++;
            }
            // Out-of-range lines and columns are clamped here, whereas AvalonEdit throws.
            return Math.Min(offset + Math.Max(column - 1, 0), _text.Length);
        }
    }
}
