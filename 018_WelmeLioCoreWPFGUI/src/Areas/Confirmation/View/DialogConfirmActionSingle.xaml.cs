/*
 * Code-behind for a themed yes/no confirmation window bound to a
 * DialogConfirmActionSingleViewModel through DataContext. The constructor wires the load and close
 * events and adds a single ApplicationCommands.Close binding. That binding maps a "Yes" parameter
 * to a true dialog result and "No" to false; anything else cancels. When loaded, the window
 * enlarges toward the size of its message text, with width capped at 700 and height at 500.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.ViewModel;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.View
{
    public partial class DialogConfirmActionSingle : ThemeWindow
    {
        /// <summary>
        /// Built lazily by RoutedCommandBindings, which the constructor reads, so it exists before
        /// the window is shown.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        public DialogConfirmActionSingle()
        {
            InitializeComponent();
            Loaded += WindowView_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        /// <summary>
        /// Runs after the native handle is created. The owner's icon is copied only if Owner was
        /// assigned before the window was shown.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }

            WindowHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }
        #region Properties

        public DialogConfirmActionSingleViewModel ViewModel
        {
            get { return DataContext as DialogConfirmActionSingleViewModel; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
                    };
                }

                return _routedCommandBindings;
            }
        }
        #endregion

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the exact strings "Yes" and "No" give a result. Null, non-string and other
            // values fall to the default branch, which writes Cancelled on the view model and so
            // relies on DataContext being that view model.
            switch (e.Parameter as string)
            {
                case "Yes":
                    {
                        DialogResult = true;
                        break;
                    }
                case "No":
                    {
                        DialogResult = false;
                        break;
                    }
                default:
                    {
                        DialogResult = null;
                        ViewModel.Cancelled = true;
                        break;
                    }
            }
            Close(default(bool?));
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void WindowView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                var objStringSize = MeasureString(ViewModel.Message);
                var objTxtBlockSize = messageText.RenderSize;
                // The window grows by however much the measured text exceeds the block's rendered
                // width, up to 700. For example, Width 450 with an overflow of 300 gives min(750,
                // 700) = 700.
                if (objStringSize.Width > objTxtBlockSize.Width)
                {
                    double dblAdjustment = objStringSize.Width - objTxtBlockSize.Width;
                    Width = Math.Min(Width + dblAdjustment, 700);
                }

                // The same overflow rule applies vertically, capped at 500.
                if (objStringSize.Height > objTxtBlockSize.Height)
                {
                    double dblAdjustment = objStringSize.Height - objTxtBlockSize.Height;
                    Height = Math.Min(Height + dblAdjustment, 500);
                }
            }
        }
        private void WindowView_Closing(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Unhooks the handlers attached in the constructor after the window closes.
        /// </summary>
        private void WindowView_Closed(object sender, EventArgs e)
        {
            Loaded -= WindowView_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }

        /// <summary>
        /// Uses no maximum width, so the result is the width of the whole message on one line, with
        /// height added only by explicit line breaks. It uses the text block's typeface, font size
        /// and DPI scale.
        /// </summary>
        private Size MeasureString(string candidate)
        {
            var formattedText = new FormattedText(
                candidate,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(messageText.FontFamily, messageText.FontStyle, messageText.FontWeight, messageText.FontStretch),
                messageText.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                VisualTreeHelper.GetDpi(messageText).PixelsPerDip);

            return new Size(formattedText.Width, formattedText.Height);
        }
    }
}
