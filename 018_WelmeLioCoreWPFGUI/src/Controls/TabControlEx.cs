using WelmeLio.Core.WPFGUI.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// Represents a control that contains multiple items that share the same space on the screen.
    /// </summary>
    /// <remarks>
    /// Offers everything a regular TabControl offers plus the following extra:
    /// <list type="bullet">
    ///     <item>Allows the user to place generic content in the margin area to the right of the tab list.</item>
    ///     <item> 
    ///         Directly supports ctrl+tab to allow WPF applications to handle tabcontrol navigation in a similar 
    ///         way to windows applications. 
    ///     </item>
    ///     <item>
    ///         Supports unfocusable tabs that are only modifiable by mouse and that do not take focus from 
    ///         the main content. Useful for tabs with navigation controls such as close buttons.
    ///     </item>
    ///     <item>Implements a close-tab command that can be bound to close buttons on the tab header.</item>
    /// </list>
    /// The third point needs a little dissection. The focus of the above points is to allow the control
    /// to deal with close buttons. The following is an example of a common style used to create a tabcontrol
    /// with close buttons:
    /// <code>
    /// &lt;Window.Resources&gt;
    ///     &lt;Style TargetType="{x:Type local:Tab}"&gt;
    ///         &lt;Setter Property="Focusable" Value="False" /&gt;
    ///         &lt;Setter Property="IsTabStop" Value="False" /&gt;
    ///         &lt;Setter Property="Padding" Value="2" /&gt;
    ///         &lt;Setter Property="Width" Value="150" /&gt;
    ///     &lt;/Style&gt;
    /// &lt;/Window.Resources&gt;
    /// &lt;local:TabControlEx x:Name="MyTabControl" Focusable="False"&gt;
    ///     &lt;local:TabControlEx.TabStripContent&gt;
    ///         &lt;Button Content="+" /&gt;
    ///     &lt;/local:TabControlEx.TabStripContent&gt;
    ///     &lt;local:Tab&gt;
    ///         &lt;local:Tab.HeaderTemplate&gt;
    ///             &lt;DataTemplate&gt;
    ///                 &lt;DockPanel Background="Green" KeyboardNavigation.TabNavigation="Local"&gt;
    ///                     &lt;TextBlock DockPanel.Dock="Left" Text="{Binding Header}" /&gt;
    ///                     &lt;Button DockPanel.Dock="Right" KeyboardNavigation.TabNavigation="Continue"
    ///                       Content="x" CommandParameter="{Binding Header}"
    ///                       Command="{Binding CloseCommand, RelativeSource={RelativeSource AncestorType=local:TabControlEx}}" /&gt;
    ///                 &lt;/DockPanel&gt;
    ///             &lt;/DataTemplate&gt;
    ///         &lt;/local:Tab.HeaderTemplate&gt;
    ///         &lt;Rectangle Fill="LightBlue" /&gt;
    ///     &lt;/local:Tab&gt;
    /// &lt;/local:TabControlEx&gt;
    /// </code>
    /// The key points to notice are:
    /// <list type="number">
    ///     <item>Both the tabcontrol and tabitems are given Focusable=False so the form will not shift focus to the tabcontrol when clicked.</item>
    ///     <item>Tabitems are given IsTabStop=False to avoid that issue occurring through keyboard navigation.</item>
    ///     <item>Close buttons are handled through a relatively generic close command.</item>
    /// </list>
    /// It is important to point out that when the tabcontrol is configured in this way it will listen
    /// for mouse clicks on the tabitem and will handle moving the selection itself.
    /// </remarks>
    [TemplatePart(Name = PartItemsHolder, Type = typeof(Panel))]
    [TemplatePart(Name = PartTabStripContent, Type = typeof(ContentPresenter))]
    public class TabControlEx : TabControl
    {
        /// <summary>
        /// Identifies the <see cref="TabStripContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripContentProperty = DependencyProperty.Register(
            "TabStripContent",
            typeof(object),
            typeof(TabControlEx),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Identifies the <see cref="TabStripContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripContentTemplateProperty =
            DependencyProperty.Register(
                "TabStripContentTemplate",
                typeof(DataTemplate),
                typeof(TabControlEx),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Identifies the <see cref="CloseCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
            "CloseCommand",
            typeof(ICommand),
            typeof(TabControlEx),
            new PropertyMetadata(null));

        /// <summary>
        /// Template part that hosts one ContentPresenter per tab that has been selected, so a tab's
        /// content stays alive while other tabs are shown.
        /// </summary>
        private const string PartItemsHolder = "PART_ItemsHolder";
        private const string PartTabStripContent = "PART_TabStripContent";
        /// <summary>
        /// Keyed by reference identity, not Equals, so two distinct items that compare equal still
        /// get separate presenters.
        /// </summary>
        private readonly Dictionary<object, ContentPresenter> _presenters =
            new Dictionary<object, ContentPresenter>(ReferenceComparer.Instance);

        /// <summary>
        /// Null until a template with PART_ItemsHolder is applied; while null, no presenters are
        /// created or shown.
        /// </summary>
        private Panel _itemsHolderPanel;

        /// <summary>
        /// Initializes a new instance of the <see cref="TabControlEx"/> class.
        /// </summary>
        public TabControlEx()
        {
            // Lets a selection made before the containers exist be shown once they are generated;
            // the handler unsubscribes itself after the first completed generation.
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }

        #region TabStripContent property

        /// <summary>
        /// Gets or sets the content that is located in the space to the right of the tabs in 
        /// the tabcontrol user interface.
        /// </summary>
        /// <value>The content.</value>
        /// <seealso cref="TabStripContentProperty"/>
        public object TabStripContent
        {
            get { return GetValue(TabStripContentProperty); }
            set { SetValue(TabStripContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the datatemplate used to layout the content that is located in the space 
        /// to the right of the tabs in the tabcontrol user interface.
        /// </summary>
        /// <value>The content template.</value>
        /// <seealso cref="TabStripContentTemplateProperty"/>
        /// <seealso cref="TabStripContent"/>
        public DataTemplate TabStripContentTemplate
        {
            get { return (DataTemplate)GetValue(TabStripContentTemplateProperty); }
            set { SetValue(TabStripContentTemplateProperty, value); }
        }

        #endregion

        #region Close Command property
        /// <summary>
        /// Gets or sets the command that is used to close a tab.
        /// </summary>
        /// <value>The command.</value>
        [TypeConverter(typeof(CommandConverter))]
        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal 
        /// processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Runs before the new template is applied so the presenters are removed from the old
            // panel while _itemsHolderPanel still refers to it.
            ClearPresenters();
            base.OnApplyTemplate();

            _itemsHolderPanel = GetTemplateChild(PartItemsHolder) as Panel;

            // Shows the selected tab's content in the new panel straight away.
            UpdateSelectedItem();
        }

        /// <summary>
        /// Called when the <see cref="P:System.Windows.Controls.ItemsControl.Items"/> property changes.
        /// </summary>
        /// <param name="e">Information about the change.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Presenters are created lazily on selection, so Add and Move need no work here. Reset
            // carries no OldItems, so it drops every presenter.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    RemovePresenters(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:                    
                    ClearPresenters();
                    break;
            }

            // The change may have moved or cleared the selection.
            UpdateSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedItem();
        }
        #endregion

        /// <summary>
        /// Skips the default handling of the Ctrl+Tab key-press.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Base is skipped for Ctrl+Tab, so TabControl's own tab cycling never runs and the key
            // stays unhandled for ancestors.
            if (IsCtrlTab(e))
            {
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsCtrlTab(e))
            {
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // If we need to update what tab is selected
            if (!e.Handled && e.ChangedButton != MouseButton.Middle)
            {
                // A tab that cannot take focus does not select itself on click, so the selection
                // is moved here. The middle button never changes the selection because it is
                // reserved for closing.
                SelectUnfocusableTab(e.OriginalSource as DependencyObject);
            }

            // Middle-click closes a tab only when a CloseCommand is set and nothing earlier
            // handled the press.
            if (e.Handled || CloseCommand == null || e.ChangedButton != MouseButton.Middle)
            {
                return;
            }

            TabItem tabItem = (e.OriginalSource as DependencyObject).FindVisualParent<TabItem>();
            // Ignores tabs that belong to a nested TabControl.
            if (tabItem == null || ItemsControl.ItemsControlFromItemContainer(tabItem) != this)
            {
                return;
            }

            // The press is marked handled only if the command ran, so a refused close lets the
            // click continue.
            if (ExecuteCloseCommand(tabItem))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Waits for the containers to be generated, then unsubscribes so later regenerations don't
        /// trigger it again.
        /// </summary>
        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            // Called again from OnApplyTemplate once the panel exists.
            if (_itemsHolderPanel == null)
            {
                return;
            }

            if (SelectedItem == null)
            {
                // With nothing selected, every cached presenter is collapsed.
                ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
                SetPresenterVisibility();
                return;
            }

            TabItem tabItem = GetSelectedTabItem();
            // Data-bound items may have no container yet, so this waits for generation. If
            // generation is already done and the container is still missing, nothing happens until
            // the next change.
            if (tabItem == null)
            {
                if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                {
                    SubscribeToGenerator();
                }

                return;
            }

            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            // The key is the data item when there is one, otherwise the TabItem itself, matching
            // the keys RemovePresenters looks up.
            EnsurePresenter(GetItemKey(tabItem), tabItem);
            SetPresenterVisibility();
        }

        /// <summary>
        /// Reuses one presenter per item. It rebinds only when the item's container has changed, so
        /// content is not rebuilt on every selection.
        /// </summary>
        private void EnsurePresenter(object key, TabItem tabItem)
        {
            ContentPresenter presenter;
            if (!_presenters.TryGetValue(key, out presenter))
            {
                // Starts collapsed; SetPresenterVisibility shows it only if its tab is selected.
                presenter = new ContentPresenter { Visibility = Visibility.Collapsed };
                _itemsHolderPanel.Children.Add(presenter);
                _presenters.Add(key, presenter);
            }
            else if (Equals(presenter.Tag, tabItem))
            {
                return;
            }
            else
            {
                // Same item, new container: the bindings to the old container are dropped before
                // binding to the new one.
                BindingOperations.ClearAllBindings(presenter);
            }

            presenter.Tag = tabItem;
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = tabItem });
            // The tab's own value wins, otherwise the control's value is used. For example, a tab
            // with no ContentTemplate falls back to the TabControlEx ContentTemplate.
            BindWithFallback(presenter, ContentPresenter.ContentTemplateProperty, "ContentTemplate", tabItem);
            BindWithFallback(presenter, ContentPresenter.ContentTemplateSelectorProperty, "ContentTemplateSelector", tabItem);
            BindWithFallback(presenter, ContentPresenter.ContentStringFormatProperty, "ContentStringFormat", tabItem);
        }

        private void BindWithFallback(ContentPresenter presenter, DependencyProperty target, string path, TabItem tabItem)
        {
            MultiBinding binding = new MultiBinding();
            binding.Converter = FirstNonNullConverter.Instance;
            binding.Bindings.Add(new Binding(path) { Source = tabItem });
            binding.Bindings.Add(new Binding(path) { Source = this });
            presenter.SetBinding(target, binding);
        }

        private void SetPresenterVisibility()
        {
            foreach (ContentPresenter presenter in _presenters.Values)
            {
                TabItem tabItem = presenter.Tag as TabItem;
                // Goes by the tab's own IsSelected flag, so a presenter whose Tag was cleared
                // always stays collapsed.
                bool selected = tabItem != null && tabItem.IsSelected;
                presenter.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void RemovePresenters(IList items)
        {
            if (items == null)
            {
                return;
            }

            foreach (object item in items)
            {
                ContentPresenter presenter;
                // Null items are skipped because the dictionary cannot hold a null key.
                if (item != null && _presenters.TryGetValue(item, out presenter))
                {
                    BindingOperations.ClearAllBindings(presenter);
                    // Clearing Tag drops the presenter's reference to the removed TabItem.
                    presenter.Tag = null;

                    if (_itemsHolderPanel != null)
                    {
                        _itemsHolderPanel.Children.Remove(presenter);
                    }

                    _presenters.Remove(item);
                }
            }
        }

        private void ClearPresenters()
        {
            foreach (ContentPresenter presenter in _presenters.Values)
            {
                BindingOperations.ClearAllBindings(presenter);
                presenter.Tag = null;
            }

            _presenters.Clear();

            if (_itemsHolderPanel != null)
            {
                _itemsHolderPanel.Children.Clear();
            }
        }

        private TabItem GetSelectedTabItem()
        {
            object selectedItem = SelectedItem;
            if (selectedItem == null)
            {
                return null;
            }

            // TabItems added directly are their own containers.
            TabItem tabItem = selectedItem as TabItem;
            if (tabItem != null)
            {
                return tabItem;
            }

            return ItemContainerGenerator.ContainerFromItem(selectedItem) as TabItem;
        }

        private object GetItemKey(TabItem tabItem)
        {
            object key = ItemContainerGenerator.ItemFromContainer(tabItem);
            // ItemFromContainer yields UnsetValue or null for a container it does not know, so the
            // TabItem becomes the key and the key is never null.
            return ReferenceEquals(key, DependencyProperty.UnsetValue) || key == null ? tabItem : key;
        }

        private void SubscribeToGenerator()
        {
            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            // Removing first means repeated calls never subscribe the handler twice.
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }

        private static bool IsCtrlTab(KeyEventArgs e)
        {
            // If the key isn't the tab key, we don't care
            if (e.Key != Key.Tab)
            {
                return false;
            }

            // If the control isn't pressed, we don't care
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        }

        private void SelectUnfocusableTab(DependencyObject source)
        {
            TabItem tabItem = FindHeaderTab(source);
            if (tabItem == null || tabItem.Focusable || tabItem.IsSelected)
            {
                return;
            }

            if (ItemsControl.ItemsControlFromItemContainer(tabItem) != this)
            {
                return;
            }

            tabItem.IsSelected = true;
        }

        /// <summary>
        /// Walks up from the clicked element. It stops at any button so that clicking a close
        /// button in a header never selects that tab.
        /// </summary>
        private static TabItem FindHeaderTab(DependencyObject source)
        {
            while (source != null)
            {
                if (source is ButtonBase)
                {
                    return null;
                }

                TabItem tabItem = source as TabItem;
                if (tabItem != null)
                {
                    return tabItem;
                }

                source = source.GetVisualTreeParent();
            }

            return null;
        }

        private bool ExecuteCloseCommand(TabItem tabItem)
        {
            ICommand command = CloseCommand;
            // The parameter is the data item, or the TabItem for tabs added directly.
            object parameter = GetItemKey(tabItem);
            RoutedCommand routedCommand = command as RoutedCommand;
            if (routedCommand != null)
            {
                // A routed command targets the tab, so CommandBindings on the tab or its ancestors
                // are found.
                if (!routedCommand.CanExecute(parameter, tabItem))
                {
                    return false;
                }

                routedCommand.Execute(parameter, tabItem);
                return true;
            }

            if (!command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                // Ignores any GetHashCode override, which keeps hashing consistent with
                // ReferenceEquals.
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        private sealed class FirstNonNullConverter : IMultiValueConverter
        {
            public static readonly FirstNonNullConverter Instance = new FirstNonNullConverter();

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null)
                {
                    return null;
                }

                for (int i = 0; i < values.Length; i++)
                {
                    object value = values[i];
                    // UnsetValue comes from a binding that cannot resolve and is treated like
                    // null.
                    if (value != null && !ReferenceEquals(value, DependencyProperty.UnsetValue))
                    {
                        return value;
                    }
                }

                return null;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // The fallback bindings are one-way only.
                throw new NotSupportedException();
            }
        }
    }
}
