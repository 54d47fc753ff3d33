// Stands in for AvalonEdit (NuGet, not served here): the TextEditor control with its text area, caret and options,
// members the code calls only. It holds the text and selection; it draws nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditorOptions
    {
        public bool ShowSpaces { get; set; }
        public bool ShowTabs { get; set; }
        public bool ShowEndOfLine { get; set; }
    }

    public class Caret
    {
        private readonly TextArea _textArea;
        private int _offset;

        internal Caret(TextArea textArea)
        {
            _textArea = textArea;
        }

        public event EventHandler PositionChanged;

        public int Offset
        {
            get => _offset;
            set
            {
                int offset = Math.Max(0, Math.Min(value, _textArea.Document?.TextLength ?? 0));
                if (offset != _offset)
                {
                    _offset = offset;
                    PositionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public int Line
        {
            get => _textArea.Document?.GetLocation(_offset).Line ?? 1;
            set => Offset = _textArea.Document?.GetOffset(value, Column) ?? 0;
        }

        public int Column
        {
            get => _textArea.Document?.GetLocation(_offset).Column ?? 1;
            set => Offset = _textArea.Document?.GetOffset(Line, value) ?? 0;
        }
    }

    public class TextArea : Control
    {
        private int _selectionStart;
        private int _selectionLength;

        public TextArea()
        {
            Caret = new Caret(this);
        }

        public event EventHandler SelectionChanged;

        public Caret Caret { get; }

        public TextView TextView { get; } = new TextView();

        public TextDocument Document
        {
            get => TextView.Document;
            set => TextView.Document = value;
        }

        internal int SelectionStart => _selectionStart;

        internal int SelectionLength => _selectionLength;

        internal void Select(int start, int length)
        {
            if (start != _selectionStart || length != _selectionLength)
            {
                _selectionStart = start;
                _selectionLength = length;
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class TextEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(TextDocument), typeof(TextEditor),
                new FrameworkPropertyMetadata(null, OnDocumentChanged));

        public static readonly DependencyProperty WordWrapProperty =
            DependencyProperty.Register("WordWrap", typeof(bool), typeof(TextEditor), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ShowLineNumbersProperty =
            DependencyProperty.Register("ShowLineNumbers", typeof(bool), typeof(TextEditor), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty LineNumbersForegroundProperty =
            DependencyProperty.Register("LineNumbersForeground", typeof(Brush), typeof(TextEditor), new FrameworkPropertyMetadata(Brushes.Gray));

        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            ScrollViewer.HorizontalScrollBarVisibilityProperty.AddOwner(typeof(TextEditor));

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            ScrollViewer.VerticalScrollBarVisibilityProperty.AddOwner(typeof(TextEditor));

        public TextEditor()
        {
            TextArea = new TextArea();
            Document = new TextDocument();
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; }

        public TextEditorOptions Options { get; } = new TextEditorOptions();

        public TextDocument Document
        {
            get => (TextDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public string Text
        {
            get => Document?.Text ?? string.Empty;
            set
            {
                // With no document assigned, this stub creates one, whereas AvalonEdit's
                // TextEditor.Text throws.
                if (Document == null)
                    Document = new TextDocument();
                Document.Text = value;
                TextArea.Caret.Offset = 0;
                TextArea.Select(0, 0);
            }
        }

        public bool WordWrap
        {
            get => (bool)GetValue(WordWrapProperty);
            set => SetValue(WordWrapProperty, value);
        }

        public bool ShowLineNumbers
        {
            get => (bool)GetValue(ShowLineNumbersProperty);
            set => SetValue(ShowLineNumbersProperty, value);
        }

        public Brush LineNumbersForeground
        {
            get => (Brush)GetValue(LineNumbersForegroundProperty);
            set => SetValue(LineNumbersForegroundProperty, value);
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get => (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty);
            set => SetValue(SyntaxHighlightingProperty, value);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        public int CaretOffset
        {
            get => TextArea.Caret.Offset;
            set => TextArea.Caret.Offset = value;
        }

        public int SelectionStart
        {
            get => TextArea.SelectionStart;
            set => Select(value, SelectionLength);
        }

        public int SelectionLength
        {
            get => TextArea.SelectionLength;
            set => Select(SelectionStart, value);
        }

        public void Select(int start, int length)
        {
            int textLength = Document?.TextLength ?? 0;
            // Start and length are clamped to the text here, so an out-of-range selection shrinks
            // silently. AvalonEdit's TextEditor.Select throws ArgumentOutOfRangeException instead.
            start = Math.Max(0, Math.Min(start, textLength));
            length = Math.Max(0, Math.Min(length, textLength - start));
            TextArea.Select(start, length);
            TextArea.Caret.Offset = start + length;
        }

        public void SelectAll() => Select(0, Document?.TextLength ?? 0);

        public void Paste()
        {
            if (!Clipboard.ContainsText() || Document == null)
                return;
            // This stub rewrites the whole text in one assignment. The selection is unchanged by
            // that assignment, so SelectionStart still holds the old start and the caret lands
            // just after the pasted text. AvalonEdit instead pastes through the text area's paste
            // command, which replaces only the selection.
            string text = Document.Text;
            Document.Text = text.Substring(0, SelectionStart) + Clipboard.GetText() + text.Substring(SelectionStart + SelectionLength);
            Select(SelectionStart + Clipboard.GetText().Length, 0);
        }

        /// <summary>
        /// Brings a line into view; without a laid-out view there is nothing to scroll.
        /// </summary>
        public void ScrollTo(int line, int column)
        {
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            if (e.OldValue is TextDocument oldDocument)
                oldDocument.TextChanged -= editor.Document_TextChanged;
            editor.TextArea.Document = e.NewValue as TextDocument;
            if (e.NewValue is TextDocument newDocument)
                newDocument.TextChanged += editor.Document_TextChanged;
        }

        private void Document_TextChanged(object sender, EventArgs e) => TextChanged?.Invoke(this, e);
    }
}
