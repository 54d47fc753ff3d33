// Stand-in for the Fluent.Ribbon package (Fluent.dll, xmlns "urn:fluent-ribbon"), which is not served here.
// Only the members the suite's XAML and code-behind use: RibbonWindow, Ribbon (with Menu and Tabs), ApplicationMenu,
// RibbonTabItem, RibbonGroupBox, Button.
using System.Collections.ObjectModel;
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

    /// <summary>Stands in for Fluent.Ribbon: a plain control holding the application menu and the tabs.</summary>
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : Control
    {
        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();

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

    /// <summary>Stands in for Fluent.RibbonTabItem: a plain control holding a header and its groups.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : Control
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(RibbonTabItem));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ObservableCollection<RibbonGroupBox> Groups { get; } = new ObservableCollection<RibbonGroupBox>();
    }

    /// <summary>Stands in for Fluent.RibbonGroupBox: a headed items control.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
    }

    /// <summary>Stands in for Fluent.Button: a plain button with a header.</summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(Button));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }
}
