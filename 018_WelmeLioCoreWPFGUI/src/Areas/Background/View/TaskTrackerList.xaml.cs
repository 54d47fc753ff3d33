using System.Windows;
using System.Windows.Controls;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.WPFGUI.Areas.Background.ViewModel;

namespace WelmeLio.Core.WPFGUI.Areas.Background.View
{
    /// <summary>
    /// Interaction logic for TaskTrackerList.xaml
    /// </summary>
    public partial class TaskTrackerList : UserControl
    {
        public static readonly DependencyProperty TaskListProperty
            = DependencyProperty.RegisterAttached(
                "TaskList",
                typeof(SyncableIndexed<ITracker>),
                typeof(TaskTrackerList),
                new PropertyMetadata(null, OnTaskListChanged));

        private static void OnTaskListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards the list only when the DataContext is already a view model; an earlier
            // assignment is not replayed.
            if (d is TaskTrackerList ctrl && ctrl.ViewModel != null)
            {
                // A null or wrongly typed value clears the view model's collection.
                ctrl.ViewModel.TrackerCollection = e.NewValue as SyncableIndexed<ITracker>;
            }
        }

        /// <summary>
        /// Default constructor.  Sets up the view.
        /// </summary>
        public TaskTrackerList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Allows assigning or replacing the list of all possible trackers.
        /// </summary>
        public SyncableIndexed<ITracker> TaskList
        {
            get => (SyncableIndexed<ITracker>)GetValue(TaskListProperty);
            set => SetValue(TaskListProperty, value);
        }

        /// <summary>
        /// Allows accessing the view model for this control.
        /// </summary>
        public TaskTrackerListModel ViewModel => (TaskTrackerListModel)DataContext;
    }
}
