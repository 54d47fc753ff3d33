/*
 * Notification timing constants: tasks use 350 for both showing and keeping, messages are kept for
 * 1500 and warnings for 3500.
 */
namespace DataStream.WPFGUI.WindowView.Main.Notification.Constants
{
    public static class VisualTiming
    {
        public const int TIME_SHOW_TASKS = 350;


        public const int TIME_KEEP_TASKS = 350;

        public const int TIME_KEEP_MESSAGES = 1500;

        public const int TIME_KEEP_WARNINGS = 3500;

    }
}
