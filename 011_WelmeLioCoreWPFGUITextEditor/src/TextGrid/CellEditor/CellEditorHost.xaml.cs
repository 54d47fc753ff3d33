/*
 * Runs a popup text editor that edits one cell inside a TextGridControl. When it becomes visible,
 * it finds its grid ancestor, captures the mouse for its subtree, attaches focus and capture
 * handlers, and queues keyboard focus to the editor. When it is hidden, it undoes all of these. An
 * edit ends through EndEdit, which is reached from Enter, Tab or Escape, from the commit and
 * cancel links, from a click outside the host, or from focus leaving it. EndEdit tells the grid to
 * hide the inline editor and then hides this host, and hiding triggers the cleanup.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Rendering;
using WelmeLio.Core.WPFGUI.TextEditor.Extensions;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.CellEditor
{



    public partial class CellEditorHost : ICellEditor
    {
        /// <summary>
        /// Set each time the host becomes visible and cleared by EndEdit; while it is null, key
        /// handling and change notifications do nothing.
        /// </summary>
        private TextGridControl? _gridControl;
        /// <summary>
        /// Lower bounds applied when the user resizes the host by dragging.
        /// </summary>
        public const int MIN_WIDTH = 125;
        public const int MIN_HEIGHT = 75; 
        public string Value
        {
            get { return editControl.Text; }
            set
            {
                // Null and empty both clear the text, so the editor is never given null.
                if (string.IsNullOrEmpty(value))
                {
                    editControl.Text = string.Empty;
                    return;
                }
                editControl.Text = value;
                
            }
        }
        public CellEditorHost()
        {
            InitializeComponent();
            this.IsVisibleChanged += OnIsVisibleChanged;
            this.LostMouseCapture += CellEditorHost_LostMouseCapture;
            editControl.TextArea.TextView.LinkTextBackgroundBrush = Brushes.Transparent;
            editControl.TextArea.TextView.LinkTextForegroundBrush = editControl.Foreground;
            editControl.TextArea.TextView.LinkTextUnderline = true;
        }
        /// <summary>
        /// Holds the key that ended the edit only while the grid's HideInlineEditor runs inside
        /// EndEdit; at all other times it is Key.None.
        /// </summary>
        private Key _keyClose = Key.None;
        public Key KeyClose => _keyClose;
        /// <summary>
        /// TextType moves the selection start to the end of the text so typing appends to it,
        /// Insert selects everything so typing replaces it, and other modes leave the selection as
        /// the editor sets it.
        /// </summary>
        public void StartEdit(string value, EditStartMode startMode)
        {
            editControl.Text = value;
            if (startMode == EditStartMode.TextType)
                editControl.SelectionStart = value.Length;
            if (startMode == EditStartMode.Insert)
                editControl.SelectAll();
        }
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                _gridControl = this.FindVisualParent<TextGridControl>();
                _keyClose = Key.None;
                linkCommit.LostMouseCapture += Child_LostMouseCapture;
                linkCancel.LostMouseCapture += Child_LostMouseCapture;
                wordWrap.LostMouseCapture += Child_LostMouseCapture;
                editControl.LostMouseCapture += Child_LostMouseCapture;
                editControl.LostFocus += CellEditorHost_LostFocus;
                editControl.LostKeyboardFocus += EditControl_LostKeyboardFocus;
                PreviewMouseDown += CellEditorHost_PreviewMouseDown;
                // Subtree capture sends mouse events from anywhere, including clicks outside the
                // host, to this element, and that is how PreviewMouseDown detects outside clicks.
                Mouse.Capture(this, CaptureMode.SubTree);
                // Focus is queued at Loaded priority, so it runs behind pending layout and render
                // work for the newly visible editor.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, () =>
                {
                    editControl.Focus();

                });
            }
            else
            {
                // Capture is released and every handler is detached, so a hidden host no longer
                // reacts to the mouse or to focus.
                Mouse.Capture(null);
                linkCommit.LostMouseCapture -= Child_LostMouseCapture;
                linkCancel.LostMouseCapture -= Child_LostMouseCapture;
                wordWrap.LostMouseCapture -= Child_LostMouseCapture;
                editControl.LostMouseCapture -= Child_LostMouseCapture;
                editControl.LostFocus -= CellEditorHost_LostFocus;
                editControl.LostKeyboardFocus -= EditControl_LostKeyboardFocus;
                PreviewMouseDown -= CellEditorHost_PreviewMouseDown;
            }
        }

        private void CellEditorHost_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Child controls take capture while they are clicked; when they release it, capture
        /// returns to the host so outside clicks are still seen.
        /// </summary>
        private void Child_LostMouseCapture(object sender, MouseEventArgs e)
        {
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        private void CellEditorHost_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var clickPos = Mouse.GetPosition(this);
            Rect controlRect = new Rect(0, 0, ActualWidth, ActualHeight);
            // Because of subtree capture, a click outside the host still arrives here; for
            // example, a click at (-5, 10) falls outside the rectangle and commits the edit.
            if (!controlRect.Contains(clickPos))
            {
                EndEdit(true, Key.None);
                return;
            }
            var ht = VisualTreeHelper.HitTest(this, clickPos);
            // A right click opens the editor's context menu only over the text view, and it is
            // always marked handled.
            if (e.ChangedButton == MouseButton.Right)
            {
                if (ht != null && ht.VisualHit is TextView && editControl.ContextMenu != null)
                {
                    editControl.ContextMenu.IsOpen = true;
                }
                e.Handled = true;
                return;
            }

            // A click that hits nothing, or that hits the bare panel background, is swallowed.
            if (ht == null || ht.VisualHit == editPanel)
            { 
                e.Handled = true;
            }

        }
        private void CellEditorHost_LostFocus(object sender, RoutedEventArgs e)
        {
            // If nothing has focus, FindVisualParent gets null and returns null, so the edit is
            // committed. Moving focus into the editor's context menu keeps the edit open.
            DependencyObject? focused = Keyboard.FocusedElement as DependencyObject;
            if (focused == editControl.ContextMenu) return;
            if (focused!.FindVisualParent<CellEditorHost>() == null)
            {
                EndEdit(true, Key.None);
            } 
        }
        private void EditControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Repeats the focus check for keyboard focus; if both handlers fire, the second
            // EndEdit only hides the host again, because _gridControl is already null.
            DependencyObject? focused = Keyboard.FocusedElement as DependencyObject;
            if (focused == editControl.ContextMenu) return;
            if (focused!.FindVisualParent<CellEditorHost>() == null)
            {
                EndEdit(true, Key.None);
            }
        }


        private void textEditorKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_gridControl == null) return;
            // Enter and Tab commit and Escape cancels, and each passes its key so the grid can
            // read it through KeyClose.
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        EndEdit(true, e.Key);
                        e.Handled = true;
                        break;
                    case Key.Tab:
                        EndEdit(true, e.Key);
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        EndEdit(false, e.Key);
                        e.Handled = true;
                        break;
                }
            }

            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (e.Key == Key.Insert)
                {
                    editControl.Paste();
                    e.Handled = true;
                }
            }

            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                // While Alt is held, WPF reports the pressed key in SystemKey rather than Key. An
                // indeterminate (null) word-wrap state stays null.
                if (e.SystemKey == Key.W)
                {
                    wordWrap.IsChecked = wordWrap.IsChecked == null ? null : !(bool)wordWrap.IsChecked;
                    e.Handled = true;
                }
            }
        }

        private void textEditorChanged(object sender, EventArgs eventArgs)
        {
            if (_gridControl == null) return;
            // Every text change is reported to the grid.
            _gridControl.InlineEditorChanged();
        }

        private void onDragStarted(object sender, DragStartedEventArgs e)
        {
        }

        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            double w = Width + e.HorizontalChange;
            double h = Height + e.VerticalChange;
            // A negative result is ignored; otherwise each size is raised to its minimum, so a
            // width of 200 with a change of -100 becomes 100 and then 125.
            if (w >= 0 && h >= 0)
            {
                Width = Math.Max(CellEditorHost.MIN_WIDTH, w);
                Height = Math.Max(CellEditorHost.MIN_HEIGHT, h);
            }
        }

        private void onDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The drag thumb takes capture while dragging, so capture is given back to the host
            // afterward.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        private void linkCancel_Click(object sender, RoutedEventArgs e)
        {
            EndEdit(false, Key.None);
        }

        private void linkCommit_Click(object sender, RoutedEventArgs e)
        {
            EndEdit(true, Key.None);
        }

        private void EndEdit(bool commitChange, Key keyClose)
        {
            // The key is set only for the HideInlineEditor call and reset after it. Clearing
            // _gridControl makes repeated calls only hide the host, and hiding fires
            // OnIsVisibleChanged, which releases capture and detaches the handlers.
            _keyClose = keyClose;
            if (_gridControl != null)
            {
                _gridControl.HideInlineEditor(commitChange);
                _gridControl = null;
            }
            _keyClose = Key.None;
            this.Visibility = Visibility.Hidden;
        }
    }
}
