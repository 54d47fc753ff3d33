/*
 * Code-behind for the cleaner editor page that routes standard and DataStream commands to the
 * commands of the editor on its view model. Each time the data context changes, the bindings are
 * rebuilt from the current view model, and with no cleaner view model no bindings remain.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataStream.WPFGUI.Commands;
using WelmeLio.Core.MVVM.Helper;

namespace DataStream.WPFGUI.WindowView.Main.Page.EditCleaner
{
    /// <summary>
    /// Interaction logic for PageEditorCleaner.xaml
    /// </summary>
    public partial class PageEditorCleaner : UserControl
    {
        public PageEditorCleaner()
        {
            InitializeComponent();

            Loaded += Panel_Loaded;
            DataContextChanged += Panel_DataContextChanged;
        }


        public PageEditorCleanerModel ViewModel => DataContext as PageEditorCleanerModel;

        void UpdateCommandBindings()
        {
            // Clearing first drops the bindings tied to the previous view model's editor, so a
            // null or non-cleaner data context leaves no stale routes.
            CommandBindings.Clear();


            if (ViewModel == null)
            {
                return;
            }

            // PasteTop and PasteBottom both reach the editor's paste command and are told apart
            // only by the "top" or "bottom" parameter.
            CommandBindings.AddRange(new[]
            {
                CommandMap.MapTo(ApplicationCommands.Cut, ViewModel.Editor.CommandCut),
                CommandMap.MapTo(ApplicationCommands.Copy, ViewModel.Editor.CommandCopy),
                CommandMap.MapTo(ApplicationCommands.Paste, ViewModel.Editor.CommandPaste),

                CommandMap.MapTo(DataStreamCommands.PasteTop, ViewModel.Editor.CommandPaste, "top"),
                CommandMap.MapTo(DataStreamCommands.PasteBottom, ViewModel.Editor.CommandPaste, "bottom"),

                CommandMap.MapTo(DataStreamCommands.DuplicateRule, ViewModel.Editor.CommandDuplicate),
                CommandMap.MapTo(DataStreamCommands.DeleteRule, ViewModel.Editor.CommandDelete),

                CommandMap.MapTo(ApplicationCommands.Undo, ViewModel.Editor.CommandUndo),
                CommandMap.MapTo(ApplicationCommands.Redo, ViewModel.Editor.CommandRedo),

                CommandMap.MapTo(DataStreamCommands.MoveRuleUp, ViewModel.Editor.CommandMoveUp),
                CommandMap.MapTo(DataStreamCommands.MoveRuleDown, ViewModel.Editor.CommandMoveDown),
                CommandMap.MapTo(DataStreamCommands.AutoCleanUp, ViewModel.Editor.CommandAutoCleanUp)
            });
        }

        private void Panel_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Raised whenever DataContext is replaced, including when it is set to null.
        /// </summary>
        private void Panel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateCommandBindings();
        }
    }
}
