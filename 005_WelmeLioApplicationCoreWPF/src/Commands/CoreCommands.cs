/*
 * Declares the application's shared routed commands as static instances so that menus, toolbars
 * and handlers can all bind to the same objects. Each command is built once with its display text
 * and the owning type, and most also set an image resource key and help text. Keyboard shortcuts
 * are attached in the static constructor. C# runs that constructor after every static field
 * initializer, so each command it touches already exists.
 */
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace WelmeLio.ApplicationCore.WPF.Commands
{
    public class CoreCommands
    {
        #region "Message Bar"
        /// <summary>
        /// Unlike the other commands, both message-bar commands pass a second string before the
        /// owner type and set no image resource.
        /// </summary>
        public static RoutedVALMEMEXCommand MessageBarClose = new RoutedVALMEMEXCommand("Close Current Message", "Message Bar: Close", typeof(CoreCommands)) { HelpText = "Close the current message displayed in the message bar." };
        public static RoutedVALMEMEXCommand MessageBarCloseAll = new RoutedVALMEMEXCommand("Close All Messages", "Message Bar: Close All", typeof(CoreCommands)) { HelpText = "Close the all messages displayed in the message bar." };
        #endregion "Message Bar"

        #region "Edit"
        /// <summary>
        /// Its Ctrl+A shortcut is attached in the static constructor, not in this initializer.
        /// </summary>
        public static RoutedVALMEMEXCommand SelectAll = new RoutedVALMEMEXCommand("Select All", typeof(CoreCommands)) { ImageResource = "select-all", HelpText = "Select everything in the current area." };
        public static RoutedVALMEMEXCommand SelectNone = new RoutedVALMEMEXCommand("Select None", typeof(CoreCommands)) { ImageResource = "select-none", HelpText = "Clear the selection in the current area." };
        #endregion "Edit"

        #region "View"
        public static RoutedVALMEMEXCommand CheckSelected = new RoutedVALMEMEXCommand("Check Selected", typeof(CoreCommands)) { ImageResource = "", HelpText = "" };
        public static RoutedVALMEMEXCommand CheckAll = new RoutedVALMEMEXCommand("Check All", typeof(CoreCommands)) { ImageResource = "", HelpText = "" };
        #endregion "View"

        #region "Help"

        public static RoutedVALMEMEXCommand About = new RoutedVALMEMEXCommand("Show About", typeof(CoreCommands)) { ImageResource = "application-info-filled", HelpText = "Show the About window for the application." };
        public static RoutedVALMEMEXCommand Options = new RoutedVALMEMEXCommand("Show Options", typeof(CoreCommands)) { ImageResource = "manufacturing-process-2-gears-filled", HelpText = "Open the Options window." };

        public static RoutedVALMEMEXCommand ManageLicenses = new RoutedVALMEMEXCommand("Manage Licenses", typeof(CoreCommands)) { ImageResource = "certificate-license", HelpText = "Manage the applications installed licenses." };
        public static RoutedVALMEMEXCommand CheckLicense = new RoutedVALMEMEXCommand("Check License", typeof(CoreCommands)) { ImageResource = "certificate-license-ok", HelpText = "Validate current licenses with Fabrikam Labs." };
        public static RoutedVALMEMEXCommand CheckVersion = new RoutedVALMEMEXCommand("Check Version", typeof(CoreCommands)) { ImageResource = "install", HelpText = "Check the web site for a new version of the application." };
        public static RoutedVALMEMEXCommand CheckNetwork = new RoutedVALMEMEXCommand("Check Network", typeof(CoreCommands)) { ImageResource = "network-cloud-filled", HelpText = "Check access to the Fabrikam Labs web site." };
        /// <summary>
        /// Its Alt+F4 shortcut is attached in the static constructor below.
        /// </summary>
        public static RoutedVALMEMEXCommand Exit = new RoutedVALMEMEXCommand("Exit", typeof(CoreCommands)) { ImageResource = "exit", HelpText = "Close any open files and exit the Application." };

        /// <summary>
        /// Runs once before the class is first used. Only SelectAll and Exit get key gestures here,
        /// and every other command has none attached in this class.
        /// </summary>
        static CoreCommands()
        {
            SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
            // Alt modifier with F4, so pressing Alt+F4 invokes Exit wherever the command is bound.
            Exit.InputGestures.Add(new KeyGesture(Key.F4, ModifierKeys.Alt));
        }
        #endregion "Help"
    }
}
