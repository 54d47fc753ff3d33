/*
 * Notification timing constants. TIME_KEEP_TASKS and TIME_KEEP_MESSAGES are smaller here than in
 * Main.Constant.VisualTiming.
 */
namespace DataTools.WPFGUI.WindowView.Main.Notification.Constants
{
  public static class VisualTiming
  {
    public const int TIME_SHOW_TASKS = 350;
    public const int TIME_KEEP_TASKS = 350;
    public const int TIME_KEEP_MESSAGES = 1500;
    public const int TIME_KEEP_WARNINGS = 3500;
  }

}
