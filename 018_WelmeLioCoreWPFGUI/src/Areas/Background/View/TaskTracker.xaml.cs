using System.Windows;
using System.Windows.Controls;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WPFGUI.Areas.Background.ViewModel;

namespace WelmeLio.Core.WPFGUI.Areas.Background.View
{
    /// <summary>
    /// Interaction logic for TaskTracker.xaml
    /// </summary>
    public partial class TaskTracker : UserControl
    {
        public static readonly DependencyProperty TaskTrackProperty
            = DependencyProperty.Register(
                "TaskTrack",
                typeof(ITracker),
                typeof(TaskTracker),
                new FrameworkPropertyMetadata(null, OnTaskTrackPropertyChanged));

        private static void OnTaskTrackPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The new tracker only reaches the view model if the DataContext is already set when
            // the property changes.
            if (source is TaskTracker ctrl && ctrl.ViewModel != null)
            {
                // Anything that is not an ITracker, including null, clears the view model's
                // tracker.
                ctrl.ViewModel.Tracker = e.NewValue as ITracker;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public TaskTracker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets and gets the TaskTrack property.  Changing this value runs some code.
        /// </summary>
        public ITracker TaskTrack
        {
            get => (ITracker)GetValue(TaskTrackProperty);
            set => SetValue(TaskTrackProperty, value);
        }

        /// <summary>
        /// Gets the ViewModel updated for the view to use.
        /// </summary>
        public TaskTrackerModel ViewModel => (TaskTrackerModel)DataContext;
    }
}
