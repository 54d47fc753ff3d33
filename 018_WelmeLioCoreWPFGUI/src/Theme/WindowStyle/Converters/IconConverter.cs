/*
 * A one-way WPF converter that picks a small icon image for a window watermark. A null input falls
 * back to the main window's icon, found through the application's MainWindow or else the process's
 * main window handle, with Win32 calls in GetDefaultIcon. A BitmapFrame input is searched frame by
 * frame through its decoder for a Bgra32 or Bgr24 frame 24, 32 or 16 pixels high; if none
 * qualifies the input is returned unchanged, and other inputs give null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelmeLio.Windows.API.API;
using WelmeLio.Windows.API.Helper;
namespace WelmeLio.Core.WPFGUI.Theme.WindowStyle.Converters
{
    /// <summary>
    /// This converter is used when the icon of a <see cref="Window"/> should be used as a watermark.
    /// </summary>
    public sealed class IconConverter : IValueConverter
    {
        object IValueConverter.Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if ( value == null )
            {
                // When an Application with a MainWindow exists, its result is returned even if
                // null, and the process fallback below is not reached.
                if ( Application.Current != null && Application.Current.MainWindow != null )
                {
                    try
                    {
                        // If the window has no handle yet, Handle is zero and GetDefaultIcon
                        // returns null.
                        return GetDefaultIcon( new WindowInteropHelper( Application.Current.MainWindow ).Handle ) as BitmapFrame;
                    }
                    catch ( InvalidOperationException )
                    {
                        return null;
                    }
                }

                // Reached when there is no Application or MainWindow; a zero MainWindowHandle
                // means the process has no main window to ask.
                var currentProcess = Process.GetCurrentProcess();
                if ( currentProcess.MainWindowHandle != IntPtr.Zero )
                {
                    return GetDefaultIcon( currentProcess.MainWindowHandle ) as BitmapFrame;
                }
                return null;
            }

            // Only a BitmapFrame with a decoder can be searched; anything else converts to null.
            var bmFrame = value as BitmapFrame;
            if ( bmFrame == null || bmFrame.Decoder == null )
            {
                return null;
            }

            foreach ( var frame in bmFrame.Decoder.Frames )
            {
                // Each frame is tested against all three heights, so the first frame in decoder
                // order that fits any of them wins, not the first size listed.
                var thumbnail = GetThumbnail( frame, new int[] { 24, 32, 16 } );

                if ( thumbnail != null )
                {
                    return thumbnail;
                }
            }

            // No frame qualified, so the original image is used as it is.
            return value;
        }

        /// <summary>
        /// Returns the frame itself, not a resized copy, when its pixel height equals one of sizes
        /// and its format is Bgra32 or Bgr24; otherwise null.
        /// </summary>
        private static BitmapSource GetThumbnail( BitmapSource frame, int[] sizes )
        {
            for ( var i = 0; i < sizes.Length; i++ )
            {
                try
                {
                    if ( frame != null && frame.PixelHeight == sizes[i] )
                    {
                        if ( frame.Format == PixelFormats.Bgra32
                             || frame.Format == PixelFormats.Bgr24 )
                        {
                            return frame;
                        }
                    }
                }
                catch ( Exception )
                {
                    //accessing frame.PixelHeight throws (System.NotSupportedException: ICO is not supported) - a .ico with just a small image.
                }
            }

            return null;
        }

        /// <summary>
        /// Tries four sources in turn, stopping at the first non-zero icon handle: the window's
        /// WM_GETICON reply, the class's small icon, then the shared system application icon at
        /// normal and at small size.
        /// </summary>
        private static ImageSource GetDefaultIcon( IntPtr hwnd )
        {
            if ( hwnd != IntPtr.Zero )
            {
                try
                {
                    // Try getting icon via unmanaged code
                    IntPtr hIcon = User32.SendMessage( hwnd, WelmeLio.Windows.API.API.Vars.WindowMessages.WM_GETICON, new IntPtr( WelmeLio.Windows.API.API.Vars.WindowMessages.ICON_SMALL2 ), IntPtr.Zero );
                    if ( hIcon == IntPtr.Zero )
                    {
                        hIcon = WindowHelper.GetClassLong( hwnd, WelmeLio.Windows.API.API.Vars.WindowMessages.GCL_HICONSM ); // Small icon
                    }
                    if ( hIcon == IntPtr.Zero )
                    {
                        hIcon = User32.LoadImage( IntPtr.Zero, new IntPtr( WelmeLio.Windows.API.API.Vars.WindowMessages.IDI_APPLICATION ), WelmeLio.Windows.API.API.Vars.WindowMessages.IMAGE_ICON, (int)SystemParameters.IconWidth, (int)SystemParameters.IconHeight, WelmeLio.Windows.API.API.Vars.WindowMessages.LR_SHARED );
                    }
                    if ( hIcon == IntPtr.Zero )
                    {
                        hIcon = User32.LoadImage( IntPtr.Zero, new IntPtr( WelmeLio.Windows.API.API.Vars.WindowMessages.IDI_APPLICATION ), WelmeLio.Windows.API.API.Vars.WindowMessages.IMAGE_ICON, (int)SystemParameters.SmallIconWidth, (int)SystemParameters.SmallIconHeight, WelmeLio.Windows.API.API.Vars.WindowMessages.LR_SHARED );
                    }
                    if ( hIcon != IntPtr.Zero )
                    {
                        // The handle is rendered at SmallIconWidth by SmallIconHeight and wrapped
                        // in a BitmapFrame so the caller's cast to BitmapFrame succeeds.
                        return BitmapFrame.Create( Imaging.CreateBitmapSourceFromHIcon( hIcon, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight( (int)SystemParameters.SmallIconWidth, (int)SystemParameters.SmallIconHeight ) ) );
                    }
                }
                catch
                {
                    //doesn't matter if get the default icon fails. Just return null at the end.
                    return null;
                }
            }

            return null;
        }

        object IValueConverter.ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // One-way only: Binding.DoNothing leaves the binding source untouched.
            return Binding.DoNothing;
        }
    }
}
