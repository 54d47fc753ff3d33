// Stand-in for the Fluent.Ribbon package (Fluent.dll, xmlns "urn:fluent-ribbon"), which is not served here.
// Only the members the suite's XAML and code-behind use: RibbonWindow, Ribbon (with Menu and its tabs),
// ApplicationMenu, RibbonTabItem, RibbonGroupBox, Button. It draws them with plain WPF controls inside the window's
// logical tree: the application menu as a menu bar's "File" item, the tabs in a tab control, each tab's groups side
// by side as group boxes, each group's buttons one above the other with their Header as content.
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

    /// <summary>Stands in for Fluent.Ribbon: a panel with a menu bar holding the application menu above a tab control holding the tabs.</summary>
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : DockPanel
    {
        readonly System.Windows.Controls.Menu menu = new System.Windows.Controls.Menu();
        readonly TabControl tabs = new TabControl();

        public Ribbon()
        {
            SetDock(menu, Dock.Top);
            Children.Add(menu);
            Children.Add(tabs);
        }

        public ItemCollection Tabs => tabs.Items;

        public UIElement Menu
        {
            get => menu.Items.Count > 0 ? (UIElement)menu.Items[0] : null;
            set { menu.Items.Clear(); menu.Items.Add(value); }
        }
    }

    /// <summary>Stands in for Fluent.ApplicationMenu: a plain menu item.</summary>
    public class ApplicationMenu : MenuItem
    {
    }

    /// <summary>Stands in for Fluent.RibbonTabItem: a tab item showing its groups side by side.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        readonly StackPanel groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem() => Content = groups;

        public UIElementCollection Groups => groups.Children;
    }

    /// <summary>Stands in for Fluent.RibbonGroupBox: a group box showing its items one above the other.</summary>
    [ContentProperty(nameof(Items))]
    public class RibbonGroupBox : GroupBox
    {
        readonly StackPanel items = new StackPanel();

        public RibbonGroupBox() => Content = items;

        public UIElementCollection Items => items.Children;
    }

    /// <summary>Stands in for Fluent.Button: a plain button whose Header is its content.</summary>
    public class Button : System.Windows.Controls.Button
    {
        public object Header
        {
            get => Content;
            set => Content = value;
        }
    }
}
