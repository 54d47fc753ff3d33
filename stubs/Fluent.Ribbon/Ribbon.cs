// Stand-in for the Fluent.Ribbon package (Fluent.dll, xmlns "urn:fluent-ribbon"), which is not served here.
// Only the members the suite's XAML and code-behind use: RibbonWindow, Ribbon (with Menu), ApplicationMenu.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
[assembly: XmlnsPrefix("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    /// <summary>Stands in for Fluent.RibbonWindow: a plain window.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>Stands in for Fluent.Ribbon: a plain control holding the application menu.</summary>
    public class Ribbon : Control
    {
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register(nameof(Menu), typeof(UIElement), typeof(Ribbon));

        public UIElement Menu
        {
            get => (UIElement)GetValue(MenuProperty);
            set => SetValue(MenuProperty, value);
        }
    }

    /// <summary>Stands in for Fluent.ApplicationMenu: a plain menu item.</summary>
    public class ApplicationMenu : MenuItem
    {
    }
}
