/*
 * Notification timing constants; here the task keep time equals the task show time, unlike the
 * main window set.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Notification.Constants
{
    public static class VisualTiming
    {
        public const int TIME_SHOW_TASKS = 350;
        public const int TIME_KEEP_TASKS = 350;
        public const int TIME_KEEP_MESSAGES = 1500;
        public const int TIME_KEEP_WARNINGS = 3500;
    }
}
