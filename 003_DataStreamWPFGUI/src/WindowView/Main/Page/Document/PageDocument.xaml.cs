/*
 * Hosts the document page and, when the located visual service is the DataStream implementation,
 * gives its grid view a color scheme built on a transparent base color.
 */
using System.Windows.Controls;
using WelmeLio.Core.Architecture.ZoneManager;
using DataStream.WPFGUI.Services;

namespace DataStream.WPFGUI.WindowView.Main.Page.Document
{
    /// <summary>
    /// Interaction logic for PageDocument.xaml
    /// </summary>
    public partial class PageDocument : UserControl
    {
        public PageDocument()
        {
            InitializeComponent();
            // The `as` cast yields null for any other service type, so the grid then keeps its
            // default scheme.
            var appService = ZoneApplication.Current.Services.Locate<WelmeLio.ApplicationCore.WPF.Interfaces.IAppVisualService>() as DataStreamAppVisualService;
            if (appService != null)
            {
                gridView.ColorScheme = appService.CreateColorSchema(System.Windows.Media.Colors.Transparent);
            }
        }


        public PageDocumentModel ViewModel => DataContext as PageDocumentModel;
    }
}
