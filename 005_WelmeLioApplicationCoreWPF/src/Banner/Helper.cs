/*
 * Places one named banner control in a window's first DockPanel, reports whether one of a given
 * type is there, and removes it. InjectBanner calls RemoveBanner before inserting, so a banner of
 * another type under the same name is replaced rather than doubled.
 */
using System.Windows;
using System.Windows.Controls;

using WelmeLio.Core.WPFGUI.Extensions;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
    public static class Helper
    {
        /// <summary>
        /// All three methods find the banner by this name. RemoveBanner searches as UserControl, so
        /// it also finds a banner that was injected as any T.
        /// </summary>
        private const string BANNER_NAME = "_rpaPanelBanner";

        /// <summary>
        /// Returns true only when a new banner was inserted. It returns false when the window has
        /// no DockPanel or a T banner already exists.
        /// </summary>
        public static bool InjectBanner<T>( Window windowTarget ) where T : UserControl, new()
        {
            // Find the banner being used
            DockPanel dockPanel = windowTarget.FindFirstLogicalChild< DockPanel >();

            if( dockPanel != null )
            {
                T control = dockPanel.FindChild< T >( BANNER_NAME );

                if( control == null )
                {
                    // Remove it
                    int i, iInsert = -1;

                    // Drops a banner of another type that carries the same name.
                    RemoveBanner( windowTarget );

                    // Insert it at the specified index
                    for( i = 0; i < dockPanel.Children.Count; i++ )
                    {
                        // Leaves iInsert just after the last bottom-docked child. Example: docks
                        // Top, Bottom, Bottom, Left give iInsert 3.
                        if( DockPanel.GetDock( dockPanel.Children[ i ] ) == Dock.Bottom )
                        {
                            iInsert = i + 1;
                        }
                    }

                    // No child is docked Bottom, so the banner is appended at the end.
                    if( iInsert == -1 )
                    {
                        iInsert = dockPanel.Children.Count;
                    }

                    control = new T();
                    control.Name = BANNER_NAME;
                    control.Height = 65;
                    control.Margin = new Thickness( 0, 0, 0, 5 );

                    DockPanel.SetDock( control, Dock.Bottom );
                    dockPanel.Children.Insert( iInsert, control );

                    return true;
                }
            }

            return false;
        }

        public static bool HaveBanner<T>( Window windowTarget ) where T : UserControl, new()
        {
            // Find the banner being used
            DockPanel dockPanel = windowTarget.FindFirstLogicalChild< DockPanel >();

            if( dockPanel != null )
            {
                if( dockPanel.FindChild< T >( BANNER_NAME ) != null )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever a DockPanel exists, even if there was no banner to remove.
        /// </summary>
        public static bool RemoveBanner( Window windowTarget )
        {
            // Find the banner being used
            DockPanel dockPanel = windowTarget.FindFirstLogicalChild< DockPanel >();

            if( dockPanel != null )
            {
                UserControl control = dockPanel.FindChild< UserControl >( BANNER_NAME );

                if( control != null )
                {
                    dockPanel.Children.Remove( control );
                }
                    
                return true;
            }

            return false;
        }
    }
}
