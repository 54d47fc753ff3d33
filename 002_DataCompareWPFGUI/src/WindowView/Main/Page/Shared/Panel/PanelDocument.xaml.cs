using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.WPFGUI.Messages;
using DataCompare.WPFGUI.Services;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.MVVM.EntityRelationship.Helper;
using WelmeLio.Core.WPFGUI.EntityRelationship.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel
{
    /// <summary>
    /// Interaction logic for PanelDocument.xaml
    /// </summary>
    public partial class PanelDocument : UserControl
    {
        #region Constructor

        /// <summary>
        /// Create the instance of the user control
        /// </summary>
        public PanelDocument()
        {
            InitializeComponent();
            Loaded += View_Loaded;
            DataContextChanged += View_DataContextChanged;
            Unloaded += View_Unloaded;
            // The color scheme is set only when the located visual service is this application's
            // own type; otherwise the grid keeps its default colors.
            DataCompareAppVisualService visualService = WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance.Current.Services.Locate<IAppVisualService>() as DataCompareAppVisualService;
            if (visualService != null)
            {
                gridView.ColorScheme = visualService.CreateColorSchema(Colors.Transparent);                
            }

            // Placement is computed in code because the popup uses Placement="Custom".
            popBlock.CustomPopupPlacementCallback = GetPopupPlacement;
        }
        #endregion

        /// <summary>
        /// Reference to the grid control
        /// </summary>
        public PanelDocumentModel ViewModel
        {
            get { return DataContext as PanelDocumentModel; }
        }

        /// <summary>
        /// Control has been loaded
        /// </summary>
        private void View_Loaded(object sender,
                                 RoutedEventArgs e)
        {
            // Make sure the focus is applied from a background low prioity following load
            Dispatcher.BeginInvoke((DispatcherPriority.Loaded), new Action(()=> 
            {
                // Focus the grid
                gridView.Focus();
            }));
        }

        /// <summary>
        /// Context has been changed, register for notification
        /// </summary>
        private void View_DataContextChanged(object sender,
                                             DependencyPropertyChangedEventArgs e)
        {
            var modelZone = WelmeLio.Core.WPFGUI.EntityRelationship.Helper.ModelHelper.ResolveContext(this);
            if (modelZone != null)
            {
                // Registration happens each time the context changes, and nothing here unregisters
                // it.
                modelZone.Mediator.Register<MsgActivateArea>(this, ActivateGrid_Handler);
            }
        }

        /// <summary>
        /// Call back when the view is unloaded
        /// </summary>
        private void View_Unloaded(object sender,
                                   RoutedEventArgs e)
        {
            // Handlers are detached on unload, so if the control is loaded again it will not
            // refocus or re-register.
            Loaded -= View_Loaded;
            DataContextChanged -= View_DataContextChanged;
            Unloaded -= View_Unloaded;
        }

        #region Events

        /// <summary>
        /// Placement control of the information block
        /// </summary>
        private CustomPopupPlacement[] GetPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // Each candidate keeps a 25-unit margin inside the grid; for example, a 1000x600 grid
            // and a 200x100 popup give (775, 475) for bottom-right.
            CustomPopupPlacement placementLowerRight = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 25 , targetSize.Height - popupSize.Height - 25), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placementUpperRight = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 25 , 25), PopupPrimaryAxis.Horizontal);
            CustomPopupPlacement placementLowerLeft = new CustomPopupPlacement(new Point(25, targetSize.Height - popupSize.Height - 25), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placementUpperLeft = new CustomPopupPlacement(new Point(25, 25), PopupPrimaryAxis.Horizontal);

            // Order sets preference: top-right first, then bottom-right, bottom-left and top-left,
            // and WPF takes the first one that fits on screen.
            return new CustomPopupPlacement[] { placementUpperRight, placementLowerRight, placementLowerLeft, placementUpperLeft };
        }

        /// <summary>
        /// The opened popup takes the keyboard focus, so its keys reach popBlock_PreviewKeyDown.
        /// </summary>
        private void popBlock_Opened(object sender, EventArgs e) => popBlock.Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

        /// <summary>
        /// Preview keydown on the popup block
        /// </summary>
        private void popBlock_PreviewKeyDown(object sender,
                                             KeyEventArgs e)
        {
            // Navigation keys are left to pass through while the popup is open; any other key
            // closes it and hands focus back to the grid.
            if (popBlock.IsOpen == true)
            {
                // Navigation keys are ignored
                if ((e.Key != Key.PageUp) && (e.Key != Key.PageDown) &&
                    (e.Key != Key.End) && (e.Key != Key.Home) &&
                    (e.Key != Key.Left) && (e.Key != Key.Up) &&
                    (e.Key != Key.Right) && (e.Key != Key.Down))
                {
                    // Hide the block and give the grid back the focus the popup took
                    popBlock.IsOpen = false;
                    gridView.Focus();

                    // Stop the event from going further
                    e.Handled = true;

                    // Inform any controls of change of activation
                    this.ViewModel?.SendMessageScopeAll<MsgActivateArea>(() =>
                    {
                        return new MsgActivateArea(ActivationArea.Grid);
                    });
                }
            }
        }
        #endregion

        #region Message handlers
        /// <summary>
        /// Support of the activate grid message
        /// </summary>
        private bool ActivateGrid_Handler(object sender,
                                          MsgActivateArea message)
        {
            // Is this message for the grid
            if (message.Area == ActivationArea.Grid)
            {
                // Is the message for this selection
                if (sender == ViewModel?.DocumentPage)
                {
                    // Make sure the focus is applied from a background low prioity following load
                    Dispatcher.BeginInvoke((DispatcherPriority.Loaded), new Action(()=> 
                    {
                        // Focus the grid
                        gridView.Focus();
                    }));
                    // Returning true marks the message as handled by this panel.
                    return true;
                }
            }
            return false;
        }
        #endregion

    }
}
