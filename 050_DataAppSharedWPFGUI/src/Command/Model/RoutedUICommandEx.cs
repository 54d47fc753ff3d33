using System;
using System.Windows.Input;

namespace DataApp.Shared.WPFGUI.Command.Model
{
    /// <summary>
    /// A routed UI command that also carries the image resource key and help text shown for it
    /// in menus and ribbons.
    /// </summary>
    public class RoutedUICommandEx : RoutedUICommand
    {
        public RoutedUICommandEx(string name, string text, Type ownerType)
            : base(text, name, ownerType)
        {
        }

        public string ImageResource { get; set; }

        public string HelpText { get; set; }
    }
}
