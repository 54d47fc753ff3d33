/*
 * Code-behind for the lite banner control: it shows the hosting window's icon once loaded, and it
 * asks the application mediator to unregister it when unloaded.
 */
using System.Windows;
using System.Windows.Controls;

using WelmeLio.Core.Architecture.EntityRelationship;

using WelmeLio.ApplicationCore.WPF.Common;
using WelmeLio.ApplicationCore.WPF.Helper;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
    /// <summary>
    /// Interaction logic for PanelBannerLite.xaml
    /// </summary>
    public partial class PanelBannerLite : UserControl
    {
        public PanelBannerLite() {
            InitializeComponent();
        }

        // **************************************************
        #region "Properties"
        public PanelBannerLiteViewModel ViewModel
        {
            // Casts the DataContext, so it is null when no DataContext is set and throws
            // InvalidCastException if another type is set.
            get { return (PanelBannerLiteViewModel)DataContext; }
        }
        #endregion // "Properties"

        // **************************************************
        #region "Event Handlers"

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // find the window that this control is owned by
            Window parentWindow = Window.GetWindow(this);

            // Window.GetWindow returns null when the control is not inside a window; the icon is
            // then left as it is.
            if( parentWindow != null ) {
                imgAppIcon.Source = parentWindow.Icon;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplicationInstance.Current.Mediator.UnRegister(this);
        }

        #endregion // "Event Handlers"
    }
}
