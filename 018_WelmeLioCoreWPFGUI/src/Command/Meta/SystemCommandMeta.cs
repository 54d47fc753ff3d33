/*
 * Supplies fallback image keys and help text for routed commands that carry none of their own,
 * such as the standard clipboard, delete and undo commands. A static dictionary, filled in the
 * static constructor with six ApplicationCommands entries, maps each command to a CommandMeta.
 * AddCommands adds or replaces entries, and the two getters look a command up and return null when
 * it has no entry. Image keys are stored without a size suffix, which is appended on lookup.
 */
using System.Collections.Generic;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace WelmeLio.Core.WPFGUI.Command.Meta
{
    public static class SystemCommandMeta
    {
        /// <summary>
        /// Keyed on the command objects themselves and shared by every caller for the life of the
        /// process.
        /// </summary>
        private static readonly Dictionary<RoutedCommand, CommandMeta> _dictMap;

        static SystemCommandMeta()
        {
            _dictMap = new Dictionary<RoutedCommand, CommandMeta>
                           {
                               {
                                   ApplicationCommands.Cut,
                                   new CommandMeta
                                       {ImageResource = "clipboard-cut", HelpText = "Cut the current selection to the clipboard."}
                               },
                               {
                                   ApplicationCommands.Copy,
                                   new CommandMeta
                                       {ImageResource = "clipboard-copy", HelpText = "Copy the current selection to the clipboard."}
                               },
                               {
                                   ApplicationCommands.Paste,
                                   new CommandMeta
                                       {
                                           ImageResource = "clipboard-paste",
                                           HelpText = "Paste the contents of the clipboard into the Document at the current location."
                                       }
                               },
                               {
                                   ApplicationCommands.Delete,
                                   new CommandMeta
                                       {ImageResource = "symbol-cancel", HelpText = "Delete the current selection."}
                               },
                               {
                                   ApplicationCommands.Undo,
                                   new CommandMeta
                                       {ImageResource = "command-undo-2", HelpText = "Undo the last action performed."}
                               },
                               {
                                   ApplicationCommands.Redo,
                                   new CommandMeta
                                       {ImageResource = "command-redo-2", HelpText = "Redo the last action undone."}
                               }
                           };
        }

        public static void AddCommands(IEnumerable<KeyValuePair<RoutedCommand, CommandMeta>> commands)
        {
            foreach (KeyValuePair<RoutedCommand, CommandMeta> item in commands)
            {
                // The indexer overwrites an existing entry, so passing Cut again replaces its
                // built-in image key and help text.
                _dictMap[item.Key] = item.Value;
            }
        }

        public static string GetCommandImage(RoutedCommand command, bool smallIcon)
        {
            CommandMeta meta;
            // A null command throws here, since Dictionary rejects null keys; callers must check
            // for null first.
            if (_dictMap.TryGetValue(command, out meta))
            {
                // For example, Cut with smallIcon true gives "clipboard-cut-small", and with false
                // gives "clipboard-cut-large".
                return smallIcon ? meta.ImageResource + "-small" : meta.ImageResource + "-large";
            }
            return null;
        }

        public static string GetCommandHelp(RoutedCommand command)
        {
            CommandMeta meta;
            if (_dictMap.TryGetValue(command, out meta))
            {
                // May be null if the entry was added with no help text.
                return meta.HelpText;
            }
            return null;
        }
    }
}
