using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Command.Model;
using WelmeLio.Core.WPFGUI.Command.Meta;

namespace WelmeLio.Core.WPFGUI.Command.Helper
{
    public static class CommandHelper
    {
        /// <summary>
        /// Non-key gestures, such as mouse gestures, are skipped. Returns empty for a null command
        /// or when no KeyGesture is found.
        /// </summary>
        public static string FirstShortCut(this RoutedCommand command)
        {
            if (command == null)
            {
                return string.Empty;
            }

            string shortcut = string.Empty;
            KeyGesture keyGesture = null;
            foreach (InputGesture inputGesture in command.InputGestures)
            {
                // Reassigned on every pass, so after a loop with no match this is null, which the
                // check below relies on.
                keyGesture = inputGesture as KeyGesture;
                if (keyGesture != null)
                {
                    break;
                }
            }
            if (keyGesture != null)
            {
                shortcut = keyGesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture);
            }
            return shortcut;
        }

        /// <summary>
        /// Gets all shortcuts associated with the routed command <paramref name="command"/>
        /// </summary>
        public static string AllShortCuts(this RoutedCommand command)
        {
            if (command == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (InputGesture inputGesture in command.InputGestures)
            {
                KeyGesture keyGesture = inputGesture as KeyGesture;
                if (keyGesture != null)
                {
                    // The separator is added only between entries. For example, two key gestures
                    // give "first", a newline, then "second".
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(keyGesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The ID used in the <see cref="CommandRepositoryBehavior"/> to bind the command to an item / with an Alias property
        /// 
        /// This is normally not needed since the default behavior is to use the command name anyway.
        /// </summary>
        /// <returns>ID</returns>
        public static string GetID(this RoutedCommand command)
        {
            if (command == null)
            {
                return string.Empty;
            }

            RoutedVALMEMEXCommand id = command as RoutedVALMEMEXCommand;
            // A non-empty identity wins. Plain RoutedCommands, and RoutedVALMEMEXCommands without
            // one, use Name.
            if (!string.IsNullOrEmpty(id?.ID))
            {
                return id.ID;
            }
            return command.Name;
        }

        public static DrawingImage GetImage(this RoutedCommand command, bool smallIcon)
        {
            string imageName = GetImageName(command, smallIcon);
            if (!string.IsNullOrEmpty(imageName))
            {
                // Application.Current must exist. A key that is not found, or a resource that is
                // not a DrawingImage, gives null.
                return Application.Current.TryFindResource(imageName) as DrawingImage;
            }
            return null;
        }

        public static string GetImageName(this RoutedCommand command, bool smallIcon)
        {
            if (command == null)
            {
                return null;
            }

            RoutedVALMEMEXCommand valmemexCommand = command as RoutedVALMEMEXCommand;

            // The command's own ImageResource takes precedence over the SystemCommandMeta entry.
            // An empty string counts as not set.
            if (!string.IsNullOrEmpty(valmemexCommand?.ImageResource))
            {
                return smallIcon ? valmemexCommand.ImageResourceSmall : valmemexCommand.ImageResourceLarge;
            }

            return SystemCommandMeta.GetCommandImage(command, smallIcon);
        }

        public static string GetHelpText(this RoutedCommand command)
        {
            if (command == null)
            {
                return null;
            }

            RoutedVALMEMEXCommand valmemexCommand = command as RoutedVALMEMEXCommand;

            // The command's own HelpText takes precedence over the SystemCommandMeta entry. An
            // empty string counts as not set.
            if (!string.IsNullOrEmpty(valmemexCommand?.HelpText))
            {
                return valmemexCommand.HelpText;
            }

            return SystemCommandMeta.GetCommandHelp(command);
        }


        /// <summary>
        /// returns all routedcommands defined as public static fields of an object.
        /// </summary>
        /// <param name="type">the type that holds the commands</param>
        public static IEnumerable<RoutedCommand> GetCommands(Type type)
        {
            // GetFields() returns public static and instance fields. GetValue(null) needs static
            // ones, so the type must declare no public instance fields. Fields that are not
            // RoutedCommands, or are null, are skipped. Nothing runs until the result is
            // enumerated.
            foreach (FieldInfo fieldInfo in type.GetFields())
            {
                RoutedCommand field = fieldInfo.GetValue(null) as RoutedCommand;
                if (field != null)
                {
                    yield return field;
                }
            }
        }
    }
}
