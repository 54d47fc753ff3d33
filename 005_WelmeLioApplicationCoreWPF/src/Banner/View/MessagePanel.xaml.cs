namespace WelmeLio.ApplicationCore.WPF.Banner.View
{
    using System.Windows.Controls;
    using System.Windows;

    using Core.WEB;

    /// <summary>
    /// Interaction logic for MessagePanel.xaml
    /// </summary>
    public partial class MessagePanel : UserControl
    {
        #region ConstructorAndDestructor

        /// <summary>
        /// Builds the component tree declared in MessagePanel.xaml; the markup declares no
        /// Loaded handler, so the handler below is not wired from it.
        /// </summary>
        public MessagePanel()
        {
            this.InitializeComponent();
        }

        #endregion


        #region EventHandling



        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        #endregion
    }

}
