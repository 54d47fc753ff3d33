/*
 * Extends the AvalonEdit editor so that its text, caret, selection, scroll target, highlight
 * ranges, markers and whitespace display can be bound as dependency properties. Editor events copy
 * the live caret and selection into those properties through UpdateProperties. Each property's
 * change callback writes the value back into the editor only when it differs, which keeps the two
 * directions from feeding each other. Highlighter and marker collections are watched for changes,
 * and any change removes all of this editor's transforms or renderers and builds them again from
 * the current items. Edits in the document push the text into TextProperty and redraw the view.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace WelmeLio.Core.WPFGUI.TextEditor.CodeEditor
{
    public class MVVMTextEditor : ICSharpCode.AvalonEdit.TextEditor
    {
        /// <summary>
        /// The one document whose Changed event is subscribed; AttachDocument moves the
        /// subscription when the document is replaced.
        /// </summary>
        private TextDocument _observedDocument;
        private IEnumerable _highlighters;
        private IEnumerable _markers;
        /// <summary>
        /// Only the transforms this editor added, so removing them leaves other line transformers
        /// of the text view, such as syntax colouring, in place.
        /// </summary>
        private readonly List<DocumentHighlightTransform> _highlightTransforms = new List<DocumentHighlightTransform>();
        /// <summary>
        /// Only the renderers this editor added, removed from the view's background renderers by
        /// the same rule as the transforms.
        /// </summary>
        private readonly List<DocumentMarkerRenderer> _markerRenderers = new List<DocumentMarkerRenderer>();
        public MVVMTextEditor()
        {
            TextArea.Caret.PositionChanged += TextArea_CaretPositionChanged;
            TextArea.SelectionChanged += TextArea_SelectionChanged;
            TextArea.TextView.VisualLinesChanged += TextView_Changed;
            TextArea.TextView.ScrollOffsetChanged += TextView_Changed;
            // Handlers are detached at dispatcher shutdown rather than on unload, so the editor
            // keeps its subscriptions while it is moved between visual trees. The shutdown
            // subscription itself is only held while the editor is loaded.
            Loaded += MVVMTextEditor_Loaded;
            Unloaded += MVVMTextEditor_Unloaded;

            // Seeds the bindable caret and selection properties from the editor's initial state.
            UpdateProperties(true, true);
            // Subscribes to the document the base editor holds now; AttachDocument returns at once
            // if the document is already observed.
            AttachDocument(Document);

            // Theme colours are read once here, when the editor is constructed.
            this.ApplyCurrentTheme();
        }

        private void MVVMTextEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps repeated Loaded events from stacking several shutdown
            // subscriptions.
            Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
        }

        private void MVVMTextEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
        }

        /// <summary>
        /// Undoes every subscription made by the constructor and by the watch methods. With null,
        /// the watch methods also remove this editor's transforms and renderers from the view.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            TextArea.Caret.PositionChanged -= TextArea_CaretPositionChanged;
            TextArea.SelectionChanged -= TextArea_SelectionChanged;
            TextArea.TextView.VisualLinesChanged -= TextView_Changed;
            TextArea.TextView.ScrollOffsetChanged -= TextView_Changed;
            Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            AttachDocument(null);
            WatchHighlighters(null);
            WatchMarkers(null);
        }

        /// <summary>
        /// A separate Text property registered on this class, mirroring the base editor's text so
        /// that it can be bound.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
              DependencyProperty.Register(
             "Text",
              typeof(string),
              typeof(MVVMTextEditor),
              new PropertyMetadata(string.Empty, OnTextChanged));

        public static readonly DependencyProperty TextLocationProperty =
            DependencyProperty.Register(
            "TextLocation",
            typeof(TextLocation),
            typeof(MVVMTextEditor),
            new PropertyMetadata(TextLocation.Empty, OnTextLocationChanged));

        public static DependencyProperty CaretLineProperty =
            DependencyProperty.Register(
            "CaretLine",
            typeof(int),
            typeof(MVVMTextEditor),
            new PropertyMetadata(0, OnCaretLineChanged));

        public static DependencyProperty CaretColumnProperty =
            DependencyProperty.Register(
            "CaretColumn",
            typeof(int),
            typeof(MVVMTextEditor),
            new PropertyMetadata(0, OnCaretColumnChanged));

        public static DependencyProperty CaretOffsetProperty =
            DependencyProperty.Register(
            "CaretOffset",
            typeof(int),
            typeof(MVVMTextEditor),
            new PropertyMetadata(0, OnCaretOffsetChanged));

        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register(
            "SelectionStart",
            typeof(int),
            typeof(MVVMTextEditor),
            new PropertyMetadata(0, OnSelectionStartChanged));

        public static readonly DependencyProperty SelectionLengthProperty =
            DependencyProperty.Register(
            "SelectionLength",
            typeof(int),
            typeof(MVVMTextEditor),
            new PropertyMetadata(0, OnSelectionLengthChanged));

        public static readonly DependencyProperty TextHighlightersProperty =
            DependencyProperty.Register(
            "TextHighlighters",
            typeof(IEnumerable),
            typeof(MVVMTextEditor),
            new PropertyMetadata(null, OnTextHighlightersChanged));

        public static readonly DependencyProperty TextMarkersProperty =
            DependencyProperty.Register(
            "TextMarkers",
            typeof(IEnumerable),
            typeof(MVVMTextEditor),
            new PropertyMetadata(null, OnTextMarkersChanged));

        public static readonly DependencyProperty ShowWhitespaceProperty =
            DependencyProperty.Register(
            "ShowWhitespace",
            typeof(bool),
            typeof(MVVMTextEditor),
            new PropertyMetadata(false, OnShowWhitespaceChanged));

        private static readonly bool _canScroll = true;

        public bool CanScroll
        {
            get { return _canScroll; }
        }


        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            // Skips the write when the editor already holds this text, as it does when the value
            // came from Document_Changed.
            if (tev.Text != (string)e.NewValue)
                tev.Text = (string)e.NewValue;
        }

        private static void OnTextLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            TextLocation tl = (TextLocation)e.NewValue;

            // The target is read as a line and column and passed to ScrollTo; only the view moves,
            // not the caret.
            if (_canScroll)
                tev.ScrollTo(tl.Line, tl.Column);
        }

        private static void OnCaretLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            if (tev.TextArea.Caret.Line != (int)e.NewValue)
                tev.TextArea.Caret.Line = (int)e.NewValue;
        }

        private static void OnCaretColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            if (tev.TextArea.Caret.Column != (int)e.NewValue)
                tev.TextArea.Caret.Column = (int)e.NewValue;
        }

        private static void OnCaretOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            // The comparison reads the base offset through the hiding CaretOffset getter.
            if (tev.CaretOffset != (int)e.NewValue)
                tev.TextArea.Caret.Offset = (int)e.NewValue;
        }

        private static void OnSelectionStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            if (tev.SelectionStart != (int)e.NewValue)
            {
                // The write stores a value the property already holds, so the callback is not
                // raised again; Select then moves the real selection. The length is limited to the
                // text left after the new start. For example, with 10 characters, a new start of 7
                // and a current length of 5, the code selects 3 characters from offset 7.
                tev.SelectionStart = (int)e.NewValue;
                tev.Select((int)e.NewValue, Math.Min(tev.Document.TextLength - (int)e.NewValue, tev.SelectionLength));

                if (_canScroll)
                {
                    // After the selection moves, the view scrolls to the line and column of its
                    // start.
                    TextLocation pos = tev.Document.GetLocation(tev.SelectionStart);
                    tev.ScrollTo(pos.Line, pos.Column);
                }
            }
        }

        private static void OnSelectionLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            if (tev.SelectionLength != (int)e.NewValue)
            {
                // Limits the length to the text after the current start. For example, with 10
                // characters, start 4 and a requested 20, the length becomes 6; that value is
                // stored back into the property and then selected.
                int length = Math.Min(tev.Document.TextLength - tev.SelectionStart, (int)e.NewValue);
                tev.SelectionLength = length;
                tev.Select(tev.SelectionStart, length);
            }
        }

        private static void OnTextHighlightersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            tev.WatchHighlighters(e.NewValue as IEnumerable);
        }

        private static void OnTextMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            tev.WatchMarkers(e.NewValue as IEnumerable);
        }

        private static void OnShowWhitespaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tev = (MVVMTextEditor)d;
            // A null or non-bool value turns the whitespace display off.
            tev.ApplyShowWhitespace(e.NewValue is bool && (bool)e.NewValue);
        }

        /// <summary>
        /// The getter reports the live selection start as a location, not the stored property
        /// value; the setter only triggers a scroll.
        /// </summary>
        public TextLocation TextLocation
        {
            get { return Document.GetLocation(SelectionStart); }
            set { SetValue(TextLocationProperty, value); }
        }

        /// <summary>
        /// As with the other caret and selection properties, get reads the editor directly and set
        /// goes through the dependency property, so its change callback runs.
        /// </summary>
        public int CaretLine
        {
            get { return TextArea.Caret.Line; }
            set { SetValue(CaretLineProperty, value); }
        }

        public int CaretColumn
        {
            get { return TextArea.Caret.Column; }
            set { SetValue(CaretColumnProperty, value); }
        }

        /// <summary>
        /// Hides the base CaretOffset so that assignments go through the bindable property.
        /// </summary>
        public new int CaretOffset
        {
            get { return base.CaretOffset; }
            set { SetValue(CaretOffsetProperty, value); }
        }

        public int SelectionLength
        {
            get { return base.SelectionLength; }
            set { SetValue(SelectionLengthProperty, value); }
        }

        public int SelectionStart
        {
            get { return base.SelectionStart; }
            set { SetValue(SelectionStartProperty, value); }
        }

        public IEnumerable TextHighlighters
        {
            get { return (IEnumerable)GetValue(TextHighlightersProperty); }
            set { SetValue(TextHighlightersProperty, value); }
        }

        public IEnumerable TextMarkers
        {
            get { return (IEnumerable)GetValue(TextMarkersProperty); }
            set { SetValue(TextMarkersProperty, value); }
        }

        public bool ShowWhitespace
        {
            get { return (bool)GetValue(ShowWhitespaceProperty); }
            set { SetValue(ShowWhitespaceProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Keeps the Changed subscription following the document when it is replaced.
            if (e.Property == DocumentProperty)
                AttachDocument(e.NewValue as TextDocument);
        }

        private void TextArea_CaretPositionChanged(object sender, EventArgs e)
        {
            UpdateProperties(true, false);
        }

        private void TextArea_SelectionChanged(object sender, EventArgs e)
        {
            UpdateProperties(false, true);
        }

        /// <summary>
        /// Assigns through the CLR setters, which write the dependency properties. Their callbacks
        /// then find the editor already at those values and change nothing.
        /// </summary>
        private void UpdateProperties(bool includeCaret, bool includeSelection)
        {
            if (includeCaret)
            {
                CaretLine = TextArea.Caret.Line;
                CaretColumn = TextArea.Caret.Column;
                CaretOffset = base.CaretOffset;
            }
            if (includeSelection)
            {
                SelectionStart = base.SelectionStart;
                SelectionLength = base.SelectionLength;
            }
        }

        private void AttachDocument(TextDocument document)
        {
            if (_observedDocument == document)
                return;

            if (_observedDocument != null)
                _observedDocument.Changed -= Document_Changed;

            _observedDocument = document;

            if (_observedDocument != null)
                _observedDocument.Changed += Document_Changed;
        }

        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            // SetCurrentValue updates the value without replacing a binding set on TextProperty.
            SetCurrentValue(TextProperty, Text);
            // Redraws so that highlights and markers are worked out again against the edited text.
            RefreshView();
        }

        private void TextView_Changed(object sender, EventArgs e)
        {
            // Marker renderers draw by visual position, so their layers are invalidated whenever
            // lines are rebuilt or the view scrolls.
            InvalidateLayers();
        }

        private void WatchHighlighters(IEnumerable highlighters)
        {
            // Only collections that raise CollectionChanged are followed for later changes; any
            // other enumerable is read once in ApplyHighlighters.
            INotifyCollectionChanged oldCollection = _highlighters as INotifyCollectionChanged;
            if (oldCollection != null)
                oldCollection.CollectionChanged -= Highlighters_Changed;

            _highlighters = highlighters;
            INotifyCollectionChanged notifyCollection = _highlighters as INotifyCollectionChanged;
            if (notifyCollection != null)
                notifyCollection.CollectionChanged += Highlighters_Changed;

            ApplyHighlighters();
        }

        private void Highlighters_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            ApplyHighlighters();
        }

        /// <summary>
        /// Rebuilds the set from scratch rather than applying the collection's change details.
        /// Items that are not ITextHighlighter are skipped, and the rest are added in collection
        /// order.
        /// </summary>
        private void ApplyHighlighters()
        {
            if (TextArea == null || TextArea.TextView == null)
                return;

            TextView textView = TextArea.TextView;
            for (int i = 0; i < _highlightTransforms.Count; i++)
                textView.LineTransformers.Remove(_highlightTransforms[i]);

            _highlightTransforms.Clear();
            if (_highlighters != null)
            {
                foreach (object item in _highlighters)
                {
                    ITextHighlighter highlighter = item as ITextHighlighter;
                    if (highlighter == null)
                        continue;

                    var transform = new DocumentHighlightTransform(highlighter);
                    _highlightTransforms.Add(transform);
                    textView.LineTransformers.Add(transform);
                }
            }
            RefreshView();
        }

        private void WatchMarkers(IEnumerable markers)
        {
            INotifyCollectionChanged oldCollection = _markers as INotifyCollectionChanged;
            if (oldCollection != null)
                oldCollection.CollectionChanged -= Markers_Changed;

            _markers = markers;

            INotifyCollectionChanged notifyCollection = _markers as INotifyCollectionChanged;
            if (notifyCollection != null)
                notifyCollection.CollectionChanged += Markers_Changed;

            ApplyMarkers();
        }

        private void Markers_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            ApplyMarkers();
        }

        /// <summary>
        /// Same rebuild as ApplyHighlighters, but each ITextMarker becomes a background renderer
        /// instead of a line transformer.
        /// </summary>
        private void ApplyMarkers()
        {
            if (TextArea == null || TextArea.TextView == null)
                return;

            TextView textView = TextArea.TextView;
            for (int i = 0; i < _markerRenderers.Count; i++)
                textView.BackgroundRenderers.Remove(_markerRenderers[i]);

            _markerRenderers.Clear();
            if (_markers != null)
            {
                foreach (object item in _markers)
                {
                    ITextMarker marker = item as ITextMarker;
                    if (marker == null)
                        continue;

                    var renderer = new DocumentMarkerRenderer(marker);
                    _markerRenderers.Add(renderer);
                    textView.BackgroundRenderers.Add(renderer);
                }
            }
            RefreshView();
        }

        private void ApplyShowWhitespace(bool show)
        {
            if (Options == null)
                return;

            // Spaces, tabs and line ends are shown or hidden together.
            Options.ShowSpaces = show;
            Options.ShowTabs = show;
            Options.ShowEndOfLine = show;
        }

        private void RefreshView()
        {
            if (TextArea == null || TextArea.TextView == null)
                return;

            // Redraw rebuilds the visual lines, which runs the line transformers again; the layers
            // are then invalidated so the background renderers repaint too.
            TextArea.TextView.Redraw();
            InvalidateLayers();
        }

        private void InvalidateLayers()
        {
            if (TextArea == null || TextArea.TextView == null)
                return;

            TextView textView = TextArea.TextView;
            for (int i = 0; i < textView.Layers.Count; i++)
            {
                UIElement layer = textView.Layers[i];
                if (layer != null)
                    layer.InvalidateVisual();
            }
        }
    }
}
