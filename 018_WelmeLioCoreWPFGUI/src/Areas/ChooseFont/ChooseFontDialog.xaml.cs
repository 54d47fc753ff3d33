/*
 * Code-behind for the font picker window. The view model comes from DataContext, and the FontInfo
 * property passes straight through to it. The Close command sets DialogResult from its parameter
 * and then closes the window. A MsgShowIndex handler is registered with the mediator; the view
 * model sends that message after fixing the family selection, and the handler scrolls the family
 * list to the index it carries. On Closed, the view model is closed and the window's own event
 * handlers are detached.
 */
using WelmeLio.Windows.API.Helper;
using System;
using System.ComponentModel;
using System.Windows;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using static WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance;
using WelmeLio.Core.WPFGUI.Messages;
using System.Windows.Input;
namespace WelmeLio.Core.WPFGUI.Areas.ChooseFont
{
    public partial class ChooseFontDialog : ThemeWindow
    {
        private CommandBindingCollection? _routedCommandBindings;
        public ChooseFontDialog()
        {
            InitializeComponent();
            Loaded += WindowView_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            // Reading RoutedCommandBindings builds the Close binding on first use, so it is in
            // place before any button in the XAML can raise ApplicationCommands.Close.
            CommandBindings.AddRange(RoutedCommandBindings);
            Current.Mediator.Register<MsgShowIndex>(this, MsgShowIndex_Handler);
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The icon is copied from the owner only when an owner was set before the window was
            // shown.
            if (Owner is not null)
                this.Icon = Owner.Icon;
            // OnSourceInitialized is the first point in WPF at which the window has a native
            // handle, so the caption buttons are changed here rather than in the constructor.
            WindowHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }
        public ChooseFontDialogModel? ViewModel
        {
            get
            {
                // This is null whenever DataContext is not a ChooseFontDialogModel.
                return DataContext as ChooseFontDialogModel;
            }
        }

        public FontManagment.Model.FontInfo? FontInfo
        {
            get
            {
                // Callers must set DataContext before using FontInfo: until then the getter
                // returns null and the setter does nothing.
                return ViewModel?.FontInfo;
            }
            set
            {
                if (ViewModel is not null)
                    ViewModel.FontInfo = value;
            }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings is null)
                {
                    // The collection is created once and the same instance is returned on every
                    // later read.
                    _routedCommandBindings =
                    [
                        new CommandBinding(
                            ApplicationCommands.Close,
                            ActionClose,
                            CanClose)
                    ];
                }

                return _routedCommandBindings;
            }
        }
        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the parameter "OK" gives true; "Cancel", null and any other value give false.
            // DialogResult can only be set on a window opened with ShowDialog.
            switch (e.Parameter as string)
            {
                case "OK":
                    DialogResult = true;
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                default: 
                    DialogResult = false;
                    break;
            }
            Close();
        }
        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Close command is always enabled.
            e.CanExecute = true;
        }
        private void WindowView_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void WindowView_Closing(object? sender, CancelEventArgs e)
        {
        }
        private void WindowView_Closed(object sender, EventArgs e)
        {
            // ViewModel.Close detaches the view model's handler on the family list.
            ViewModel!.Close();
            Loaded -= WindowView_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }
        private bool MsgShowIndex_Handler(object sender, MsgShowIndex message)
        {
            // Indices outside the list, such as -1, are ignored instead of being passed to
            // ScrollIntoView.
            if (message.Index >= 0 && message.Index < listFontFamily.Items.Count)
                listFontFamily.ScrollIntoView(listFontFamily.Items[message.Index]);
            return true;
        }
    }
}
