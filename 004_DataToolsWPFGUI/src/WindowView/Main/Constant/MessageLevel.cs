/*
 * Message severity levels from None to Error, plus VisualTiming constants for how long tasks,
 * messages and warnings stay shown.
 */
using System;

namespace DataTools.WPFGUI.WindowView.Main.Constant
{
  public enum MessageLevel
  {
    None,
    Information,
    Success,
    Warning,
    Error
  }

  public static class VisualTiming
  {
    public const Int32 TIME_SHOW_TASKS = 350;
    public const Int32 TIME_KEEP_TASKS = 1000;
    public const Int32 TIME_KEEP_MESSAGES = 2000;
    public const Int32 TIME_KEEP_WARNINGS = 3500;
  }
}
