/*
 * Start page control that, once placed inside a window, shows that window's icon in its app icon
 * image and exposes its data context as a PageStartModel.
 */
using System.Windows;
using WelmeLio.Core.WPFGUI.Extensions;
using UserControl = System.Windows.Controls.UserControl;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Start
{
    public partial class PageStart : UserControl
    {
        public PageStart()
        {
            InitializeComponent();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // This runs on each reparenting, including removal; when no Window ancestor is found,
            // the image keeps its earlier source.
            Window windowParent = this.FindVisualParent<Window>();
            if (windowParent != null)
            {
                this.imgAppIcon.Source = windowParent.Icon;
            }
            
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// The as cast yields null when DataContext is unset or of another type.
        /// </summary>
        public PageStartModel ViewModel => DataContext as PageStartModel;
    }
}
