using System.Collections.Generic;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.WPFGUI.Command.Helper;

namespace DataApp.Shared.WPFGUI.Helper
{
    /// <summary>
    /// The commands every data product offers, and the keys a user gesture may use.
    /// </summary>
    public static class LocalCommandHelper
    {
        public static IEnumerable<RoutedCommand> ListAppCommands()
        {
            yield return ApplicationCommands.Cut;
            yield return ApplicationCommands.Copy;
            yield return ApplicationCommands.Paste;
            yield return ApplicationCommands.Undo;
            yield return ApplicationCommands.Redo;
            yield return ApplicationCommands.SelectAll;
            // Each product offers its own "Close Current Message" (NavigationExCommands.MessageBarClose).
            foreach (RoutedCommand command in CommandHelper.GetCommands(typeof(CoreCommands)))
                if (command != CoreCommands.MessageBarClose)
                    yield return command;
        }

        /// <summary>
        /// A gesture needs a key that is not a modifier on its own.
        /// </summary>
        public static bool IsValid(Key key, ModifierKeys modifierKeys)
        {
            return key.IsUsable();
        }
    }
}
