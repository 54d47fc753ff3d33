/*
 * After loading, the control shows its host window's icon in imgAppIcon; this waits for Loaded
 * because the host window can only be found once the control is in a window's tree.
 */
namespace WelmeLio.ApplicationCore.WPF.Banner.View
{
    using System.Windows.Controls;
    using System.Windows;

    using Core.WEB;

    /// <summary>
    /// Interaction logic for PanelBannerEval.xaml
    /// </summary>
    public partial class PanelBannerEval : UserControl
    {
        #region ConstructorAndDestructor

        public PanelBannerEval()
        {
            this.InitializeComponent();
        }

        #endregion
        
        #region EventHandling

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var wnd = Window.GetWindow(this);
            // Outside a Window, the image keeps whatever source the markup gives it.
            if (wnd != null)
            {
                this.imgAppIcon.Source = wnd.Icon;
            }
        }
        #endregion

    }
}
