/*
 * Code-behind for a themed color-picker window that forwards Color and ShowAlpha to a
 * ChooseColorDialogModel held in DataContext. It closes through the ApplicationCommands.Close
 * routed command, where the parameter decides DialogResult. When the window has closed, it calls
 * the view model's Close and detaches its own window event handlers.
 */
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseColor
{
    /// <summary>
    /// Color chooser dialog.
    /// </summary>
    public partial class ChooseColorDialog : ThemeWindow
    {
        private CommandBindingCollection _routedCommandBindings;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChooseColorDialog()
        {
            InitializeComponent();

            Loaded += WindowView_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;

            // The bindings are built lazily by RoutedCommandBindings and added here so that Close
            // commands raised inside the window reach ActionClose.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        /// <inheritdoc />
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // The owner's icon is copied only when an owner was set before the window was shown.
            if (Owner != null)
            {
                this.Icon = Owner.Icon;
            }

            WindowHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Accesses the view model associated with the view.
        /// </summary>
        public ChooseColorDialogModel ViewModel => DataContext as ChooseColorDialogModel;

        /// <summary>
        /// The color selected in the dialog
        /// </summary>
        public System.Windows.Media.Color Color
        {
            // Without a view model, the getter reports Transparent and the setter drops the value,
            // so DataContext must be set before Color is used.
            get => ViewModel == null ? System.Windows.Media.Colors.Transparent : ViewModel.SelectedColor;
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.SelectedColor = value;
                }
            }
        }

        /// <summary>
        /// Whether to display the alpha channel information or not
        /// </summary>
        public bool ShowAlpha
        {
            // This uses the same fallback as Color: it reads false and drops the value while no
            // view model is attached.
            get => ViewModel != null && ViewModel.ShowAlpha;
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.ShowAlpha = value;
                }
            }
        }

        /// <summary>
        /// RoutedCommand bindings.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // The collection is created on first access and then reused, so the constructor
                // and any other caller share one instance.
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(
                            ApplicationCommands.Close,
                            ActionClose,
                            CanClose)
                    };
                }

                return _routedCommandBindings;
            }
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            var strResult = e.Parameter as string;
            // Only the exact string "OK" gives true; "Cancel", null, a non-string parameter or any
            // other text gives false.
            switch (strResult)
            {
                case "OK":
                    DialogResult = true;
                    break;

                case "Cancel":
                default:
                    DialogResult = false;
                    break;
            }

            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = true;

        private void WindowView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            // ViewModel is dereferenced without a null check, so a ChooseColorDialogModel must
            // still be the DataContext when the window closes.
            ViewModel.Close();

            Loaded -= WindowView_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }
    }
}
