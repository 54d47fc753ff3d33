using DataTools.Engine.Operation;
using DataTools.WPFGUI.Model;
using DataTools.WPFGUI.ViewControl;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DataTools.WPFGUI.WindowView.Main.Interface;
using static DataTools.WPFGUI.WindowView.Main.PanelEdit.EditPanel_HomeModel;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Interaction logic for EditPanel_Home.xaml
    /// </summary>
    public partial class EditPanel_Home : UserControl
    {
        public EditPanel_Home()
        {
            InitializeComponent();
        }

        #region UI Attached Window Events

        /// <summary>
        /// When the User Control Gets Its Visual Parent, We Will Loop Up The Tree Till We Find The Hosting Window.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Find Parent Window
            var window = this.FindVisualParent<Window>();
            if (window != null)
            {
                imgAppIcon.Source = window.Icon;
            }

            base.OnVisualParentChanged(oldParent);
        }

        #endregion
    }
}
