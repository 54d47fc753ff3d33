/*
 * Declares three routed UI commands as static fields: show the guide, start an operation and stop
 * it. The static constructor builds each one once with a name, display text, owner type, image
 * resource key and help text. Start and stop get empty help text.
 */
using DataApp.Shared.WPFGUI.Command.Model;

namespace DataTools.WPFGUI.Commands
{
  internal class DataToolsCommands
  {
    public static RoutedUICommandEx ShowGuide;
    public static RoutedUICommandEx OperationStart;
    public static RoutedUICommandEx OperationStop;
    

    /// <summary>
    /// Runs once, before any command field is first used, so the fields are never seen unset.
    /// </summary>
    static DataToolsCommands()
    {
      ShowGuide         = new RoutedUICommandEx("ShowGuide",        "Show Guide",         typeof(DataToolsCommands));
      ShowGuide.ImageResource = "button-info";
      ShowGuide.HelpText      = "Show a quick guide to getting started.";

      OperationStart        = new RoutedUICommandEx("OperationStart", "Start Operation", typeof(DataToolsCommands));
      OperationStart.ImageResource = "action-play-filled";
      OperationStart.HelpText      = "";

      OperationStop         = new RoutedUICommandEx("OperationStop",  "Stop Operation",  typeof(DataToolsCommands));
      OperationStop.ImageResource  = "action-play-stop-filled";
      OperationStop.HelpText       = "";
    }
  }
}
