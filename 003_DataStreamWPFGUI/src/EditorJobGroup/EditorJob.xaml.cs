/*
 * Shows a job as a tree of steps and their rules and keeps the tree and the model's selected rule
 * matched in both directions. Choosing a tree item writes SelectedRule on the model. A
 * SelectedRule change, heard through a weak PropertyChangedEventManager subscription, or the
 * control loading, expands and selects the matching item. Each DataContext change also rebuilds
 * the command bindings that route the standard edit commands and the DataStreamCommands to the
 * model. IEditJobHost is met through JobModel, which returns the same object as ViewModel.
 */
using DataStream.WPFGUI.Commands;
using DataStream.WPFGUI.EditorJobGroup.Interface;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataStream.WPFGUI.EditorJobGroup
{
    public partial class EditorJob : UserControl, IEditJobHost
    {
        public EditorJob()
        {
            InitializeComponent();
            Loaded += Panel_Loaded;
            DataContextChanged += Panel_DataContextChanged;
        }

        public EditorJobModel ViewModel => (EditorJobModel)DataContext;

        #region Layout

        public EditorJobModel JobModel => ViewModel;

        #endregion

        private void UpdateCommandBindings()
        {
            // Clearing first removes the bindings that point at the previous model; with no model,
            // none remain.
            CommandBindings.Clear();

            if(ViewModel == null) return;

            // PasteTop and PasteBottom reuse CommandPaste with "top" or "bottom" as the parameter,
            // while plain Paste passes none.
            CommandBindings.AddRange(new[] {
                CommandMap.MapTo(ApplicationCommands.Cut, ViewModel.CommandCut),
                CommandMap.MapTo(ApplicationCommands.Copy, ViewModel.CommandCopy),
                CommandMap.MapTo(ApplicationCommands.Paste, ViewModel.CommandPaste),
                CommandMap.MapTo(DataStreamCommands.PasteTop, ViewModel.CommandPaste, "top"),
                CommandMap.MapTo(DataStreamCommands.PasteBottom, ViewModel.CommandPaste, "bottom"),
                CommandMap.MapTo(DataStreamCommands.DuplicateRule, ViewModel.CommandDuplicate),
                CommandMap.MapTo(DataStreamCommands.DeleteRule, ViewModel.CommandDelete),
                CommandMap.MapTo(ApplicationCommands.Undo, ViewModel.CommandUndo),
                CommandMap.MapTo(ApplicationCommands.Redo, ViewModel.CommandRedo),
                CommandMap.MapTo(DataStreamCommands.MoveRuleUp, ViewModel.CommandMoveUp),
                CommandMap.MapTo(DataStreamCommands.MoveRuleDown, ViewModel.CommandMoveDown)
            });
        }

        private void Panel_Loaded(object sender, RoutedEventArgs e)
        {
            // A tree rebuilt (its tab shown again) shows the model's selection too.
            ShowSelectedRule();
        }

        private void Panel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Weakly: the model outlives its views, one made each time its tab is shown.
            if (e.OldValue is EditorJobModel oldModel)
                PropertyChangedEventManager.RemoveHandler(oldModel, ViewModel_PropertyChanged, nameof(EditorJobModel.SelectedRule));
            // The new model's selection changes are heard through the same weak handler that was
            // just removed from the old model.
            if (ViewModel != null)
                PropertyChangedEventManager.AddHandler(ViewModel, ViewModel_PropertyChanged, nameof(EditorJobModel.SelectedRule));
            UpdateCommandBindings();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EditorJobModel.SelectedRule))
                ShowSelectedRule();
        }

        /// <summary>
        /// The tree shows the rule the model selects (one just added, pasted or duplicated), its
        /// step expanded: a collapsed step has made no items for its rules.
        /// </summary>
        private void ShowSelectedRule()
        {
            if (ViewModel?.SelectedRule == null)
                return;
            // Containers exist only after layout; without this, ContainerFromItem can return null
            // for steps that have just been added.
            treeJob.UpdateLayout();
            // The loop goes on past a match, so every step whose items contain the rule is
            // expanded.
            foreach (object step in treeJob.Items)
                if (treeJob.ItemContainerGenerator.ContainerFromItem(step) is TreeViewItem stepItem && stepItem.Items.Contains(ViewModel.SelectedRule))
                {
                    stepItem.IsExpanded = true;
                    // Expanding alone does not create the child containers; this layout pass makes
                    // them so the rule's item can be found and selected.
                    stepItem.UpdateLayout();
                    if (stepItem.ItemContainerGenerator.ContainerFromItem(ViewModel.SelectedRule) is TreeViewItem item)
                        item.IsSelected = true;
                }
        }

        /// <summary>
        /// A rule chosen in the Job's tree opens its editor; a step (or nothing) shows the home
        /// panel.
        /// </summary>
        private void TreeJob_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (ViewModel != null)
            {
                // The "as" cast turns a selected step, or no selection, into null.
                ViewModel.SelectedRule = e.NewValue as DataStream.Engine.Job.Rules.JobRule_Base;
            }
        }
    }
}
