/*
 * Holds two routed UI commands as static fields, set up once in the static constructor: one for
 * editing data profiles and one for closing the message bar. MessageBarClose is the only one given
 * no image resource.
 */
using DataApp.Shared.WPFGUI.Command.Model;

namespace DataTools.WPFGUI.Commands
{
  public static class NavigationExCommands 
  {
    public static RoutedUICommandEx DataProfilesEdit;
    public static RoutedUICommandEx MessageBarClose;

    static NavigationExCommands()
    {
      // The first argument is the command name and the second is the display text, so the two
      // strings differ here.
      DataProfilesEdit  = new RoutedUICommandEx("Edit Data Profiles",     "Data Profiles: Edit",    typeof(NavigationExCommands));
      DataProfilesEdit.ImageResource = "file-resources-gear-filled";
      DataProfilesEdit.HelpText      = "Edit Data Profiles, to customize delimiters (separators), clipboard formats and file associations.";

      MessageBarClose   = new RoutedUICommandEx("Close Current Message",  "Message Bar: Close",     typeof(NavigationExCommands));
      MessageBarClose.HelpText       = "Close the current message displayed in the message bar.";
    }
  }
}
