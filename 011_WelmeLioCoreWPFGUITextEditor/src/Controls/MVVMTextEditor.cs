/*
 * Extends AvalonEdit's TextEditor with dependency properties so that text, caret, selection and
 * scroll position can be bound. Changes made in the editor flow outward: TextChanged stores Text
 * with SetCurrentValue, and caret or selection events call UpdateProperties, whose setters write
 * through SetValue. Values set from bindings flow inward through the static change callbacks. Each
 * callback compares the value with the editor's live state and writes only when they differ, which
 * keeps the two directions from looping. Editor event handlers are attached in the constructor.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Windows;

namespace WelmeLio.Core.WPFGUI.TextEditor.Controls
{
    public class MVVMTextEditor : ICSharpCode.AvalonEdit.TextEditor
    {
        /// <summary>
        /// Constant true, so the scroll branches in the callbacks always run; CanScroll exposes the
        /// same value.
        /// </summary>
        private static readonly bool _canScroll = true;

        public static readonly DependencyProperty TextProperty =
          DependencyProperty.Register("Text",
                                      typeof(string),
                                      typeof(MVVMTextEditor),
                                      new PropertyMetadata(string.Empty, OnTextChanged));

        /// <summary>
        /// The callback fires only when a value different from the stored one is set. Setting the
        /// same location twice therefore scrolls once, even if the view has moved in between.
        /// </summary>
        public static readonly DependencyProperty TextLocationProperty =
          DependencyProperty.Register("TextLocation",
                                      typeof(TextLocation),
                                      typeof(MVVMTextEditor),
                                      new PropertyMetadata(TextLocation.Empty, OnTextLocationChanged));

        /// <summary>
        /// The default of 0 lies outside AvalonEdit's 1-based caret lines and columns. The
        /// constructor's UpdateProperties call replaces it with real caret values.
        /// </summary>
        public static DependencyProperty CaretLineProperty =
          DependencyProperty.Register("CaretLine",
                                      typeof(int),
                                      typeof(MVVMTextEditor),
                                      new PropertyMetadata(0, OnCaretLineChanged));

        public static DependencyProperty CaretColumnProperty =
          DependencyProperty.Register("CaretColumn",
                                      typeof(int),
                                      typeof(MVVMTextEditor),
                                      new PropertyMetadata(0, OnCaretColumnChanged));

        public static DependencyProperty CaretOffsetProperty =
          DependencyProperty.Register("CaretOffset",
                                      typeof(int),
                                      typeof(MVVMTextEditor),
                                      new PropertyMetadata(0, OnCaretOffsetChanged));



        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register("SelectionStart",
                                        typeof(int),
                                        typeof(MVVMTextEditor),
                                        new PropertyMetadata(0, OnSelectionStartChanged));

        public static readonly DependencyProperty SelectionLengthProperty =
            DependencyProperty.Register("SelectionLength",
                                        typeof(int),
                                        typeof(MVVMTextEditor),
                                        new PropertyMetadata(0, OnSelectionLengthChanged));

        /// <summary>
        /// Only stores a path for bindings; its change callback is empty.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
          DependencyProperty.Register("FilePath",
                                      typeof(string),
                                      typeof(MVVMTextEditor),
                                      new PropertyMetadata(string.Empty, OnFilePathChanged));

        public bool CanScroll => _canScroll;

        public MVVMTextEditor()
        {
            TextArea.Caret.PositionChanged += new EventHandler(TextArea_CaretPositionChanged);
            TextArea.SelectionChanged += new EventHandler(TextArea_SelectionChanged);
            TextChanged += new EventHandler(MVVMTextEditor_TextChanged);
            // Handlers are detached when the dispatcher shuts down, not on unload. Each removal
            // uses a new delegate for the same instance method, which matches and removes the one
            // added here. The shutdown subscription itself is only held while the editor is loaded.
            Loaded += new RoutedEventHandler(MVVMTextEditor_Loaded);
            Unloaded += new RoutedEventHandler(MVVMTextEditor_Unloaded);

            // Seeds every caret and selection property from the editor's initial state, so
            // bindings start from real values rather than the registered defaults.
            UpdateProperties(true, true);
        }

        private void MVVMTextEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription when Loaded fires more than once,
            // as it can when the control is re-parented.
            Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
            Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);
        }

        private void MVVMTextEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            TextArea.Caret.PositionChanged -= new EventHandler(TextArea_CaretPositionChanged);
            TextArea.SelectionChanged -= new EventHandler(TextArea_SelectionChanged);
            TextChanged -= new EventHandler(MVVMTextEditor_TextChanged);
            Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
        }

        private void MVVMTextEditor_TextChanged(object sender, EventArgs e)
        {
            // SetCurrentValue changes the value without replacing a binding on TextProperty.
            // OnTextChanged then finds the editor text already equal and writes nothing back.
            SetCurrentValue(TextProperty, Text);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            // Without this comparison, an edit echoed back through TextProperty would reassign the
            // whole document text on every keystroke.
            if (instance.Text != (string)e.NewValue)
            {
                instance.Text = (string)e.NewValue;
            }
        }

        private static void OnTextLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            TextLocation location = (TextLocation)e.NewValue;
            if (_canScroll)
            {
                instance.ScrollTo(location.Line, location.Column);
            }
        }

        private static void OnCaretLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            // Setting the caret raises PositionChanged, and UpdateProperties then writes back this
            // same value, which triggers no further callback.
            if (instance.TextArea.Caret.Line != (int)e.NewValue)
            {
                instance.TextArea.Caret.Line = (int)e.NewValue;
            }
        }

        private static void OnCaretColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            if (instance.TextArea.Caret.Column != (int)e.NewValue)
            {
                instance.TextArea.Caret.Column = (int)e.NewValue;
            }
        }

        private static void OnCaretOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            // Compares against the base caret offset, because the hiding CaretOffset getter
            // returns base.CaretOffset.
            if (instance.CaretOffset != (int)e.NewValue)
            {
                instance.TextArea.Caret.Offset = (int)e.NewValue;
            }
        }


        private static void OnSelectionStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            if (instance.SelectionStart != (int)e.NewValue)
            {
                // The property already holds this value, so the SetValue behind this setter
                // changes nothing; Select below does the work.
                instance.SelectionStart = (int)e.NewValue;
                // The current length is clamped to the text remaining after the new start. For
                // example, with TextLength 100, a new start of 90 and a current length of 20, this
                // calls Select(90, 10).
                instance.Select((int)e.NewValue, Math.Min(instance.Document.TextLength - (int)e.NewValue, instance.SelectionLength));
                if (_canScroll)
                {
                    TextLocation location = instance.Document.GetLocation(instance.SelectionStart);
                    instance.ScrollTo(location.Line, location.Column);
                }
            }
        }

        private static void OnSelectionLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MVVMTextEditor instance = (MVVMTextEditor)d;
            if (instance.SelectionLength != (int)e.NewValue)
            {
                // The clamp applies to the stored length and to the Select call below.
                instance.SelectionLength = Math.Min(instance.Document.TextLength - instance.SelectionStart, (int)e.NewValue);
                // For example, with TextLength 50, start 45 and a requested 10, both the stored
                // length and the selection become 5. When the clamp alters the value, storing it
                // re-enters this callback with 5 before this Select runs, and both calls select
                // the same range. The bound source then receives 5.
                instance.Select(instance.SelectionStart, Math.Min(instance.Document.TextLength - instance.SelectionStart, (int)e.NewValue));
            }
        }

        private static void OnFilePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public string FilePath
        {
            get
            {
                return (string)GetValue(FilePathProperty);
            }
            set
            {
                SetValue(FilePathProperty, value);
            }
        }

        /// <summary>
        /// The getter computes the location from the selection start, not from
        /// TextLocationProperty. Code reading it sees the live position, while bindings see the
        /// last value set.
        /// </summary>
        public TextLocation TextLocation
        {
            get
            {
                return Document.GetLocation(SelectionStart);
            }
            set
            {
                SetValue(TextLocationProperty, value);
            }
        }

        /// <summary>
        /// The getter reads the live caret. The setter goes through the dependency property, so
        /// OnCaretLineChanged moves the caret.
        /// </summary>
        public int CaretLine
        {
            get
            {
                return TextArea.Caret.Line;
            }
            set
            {
                SetValue(CaretLineProperty, value);
            }
        }

        public int CaretColumn
        {
            get
            {
                return TextArea.Caret.Column;
            }
            set
            {
                SetValue(CaretColumnProperty, value);
            }
        }

        /// <summary>
        /// The new modifier hides the base member so that assignments route through
        /// CaretOffsetProperty and its callback, while reads still return the base value.
        /// SelectionLength and SelectionStart below follow the same pattern.
        /// </summary>
        public new int CaretOffset
        {
            get
            {
                return base.CaretOffset;
            }
            set
            {
                SetValue(CaretOffsetProperty, value);
            }
        }

        public new int SelectionLength
        {
            get
            {
                return base.SelectionLength;
            }
            set
            {
                SetValue(SelectionLengthProperty, value);
            }
        }

        public new int SelectionStart
        {
            get
            {
                return base.SelectionStart;
            }
            set
            {
                SetValue(SelectionStartProperty, value);
            }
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
        /// Values are read from the base members. The change callbacks therefore find the editor
        /// already equal and do not move the caret or selection again.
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
    }
}
