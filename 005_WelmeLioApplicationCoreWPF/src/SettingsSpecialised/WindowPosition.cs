/*
 * Saves and restores a WPF window's placement through seven child settings that the constructor
 * takes from one root setting. WindowToSettings converts the window's device-independent bounds to
 * pixels, finds the monitor under them, and stores that monitor's name and index, the window state
 * and, only in Normal state, the offset from the working area and the size. SettingsToWindow does
 * the reverse. It picks a monitor, builds a pixel rectangle from saved values, defaults or current
 * window values, and clamps it to the window's limits and the monitor's working area. It converts
 * the result back to DIPs, nudges the window off others at the same corner, and restores the
 * state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.ApplicationCore.WPF.SettingsSpecialised {
    public class WindowPosition {
        private readonly Setting _setScreen;
        private readonly Setting _setScreenName;
        private readonly Setting _setLeft;
        private readonly Setting _setTop;
        private readonly Setting _setWidth;
        private readonly Setting _setHeight;
        private readonly Setting _setState;

        /// <summary>
        /// Looks up each child by a fixed name; every property below reads and writes through these
        /// captured settings, so the property setters persist immediately.
        /// </summary>
        public WindowPosition( Setting setPosRoot ) {
            _setScreen = setPosRoot.Children[ "Screen" ];
            _setScreenName = setPosRoot.Children[ "ScreenName" ];
            _setLeft = setPosRoot.Children[ "Left" ];
            _setTop = setPosRoot.Children[ "Top" ];
            _setWidth = setPosRoot.Children[ "Width" ];
            _setHeight = setPosRoot.Children[ "Height" ];
            _setState = setPosRoot.Children[ "State" ];
        }

        /* public */
        public int ScreenNumber {
            // Restoration picks the monitor by ScreenName, not by this index.
            get => _setScreen.GetValue( 0 );
            private set => _setScreen.Value = value;
        }

        public string ScreenName {
            get => _setScreenName.GetValue( string.Empty );
            private set => _setScreenName.Value = value;
        }

        /// <summary>
        /// Pixel offset from the saved monitor's working-area edge; null means the window is
        /// centred on that axis when restored.
        /// </summary>
        public double? Left {
            get => _setLeft.GetValue<double?>( (double?)null );
            private set => _setLeft.Value = value;
        }

        public double? Top {
            get => _setTop.GetValue<double?>( (double?)null );
            private set => _setTop.Value = value;
        }

        /// <summary>
        /// Width and Height are in device pixels; null lets SettingsToWindow fall back to the
        /// caller's default, then the window's own size.
        /// </summary>
        public double? Width {
            get => _setWidth.GetValue<double?>( (double?)null );
            private set => _setWidth.Value = value;
        }

        public double? Height {
            get => _setHeight.GetValue<double?>( (double?)null );
            private set => _setHeight.Value = value;
        }

        public WindowState State {
            get => _setState.GetValue( WindowState.Normal );
            private set => _setState.Value = value;
        }

        /* private */
        private double CoerceValue( double? settingValue, double? defaultValue, double windowValue, int fallbackValue ) {
            if( settingValue.HasValue ) {
                return settingValue.Value;
            }

            if( defaultValue.HasValue ) {
                return defaultValue.Value;
            }

            if( !double.IsNaN( windowValue ) ) {
                return ( int )windowValue;
            }

            return fallbackValue;
        }

        /// <summary>
        /// Converts the window's DIP bounds to device pixels, each axis with its own DPI factor, so
        /// they can be matched against monitor rectangles.
        /// </summary>
        private Rect WindowPositionPixels( DpiScale dpiScale, Window window ) {
            return new Rect(
                ToPixelsX( dpiScale, window.Left ),
                ToPixelsY( dpiScale, window.Top ),
                ToPixelsX( dpiScale, window.Width ),
                ToPixelsY( dpiScale, window.Height )
                );
        }

        /// <summary>
        /// WPF units are 1/96 inch, so at 144 ppi (150 %) a width of 200 becomes 1.5 × 200 = 300
        /// pixels; the result is truncated.
        /// </summary>
        private int ToPixelsX( DpiScale dpiScale, double unitX ) {
            return ( int )( dpiScale.PixelsPerInchX / 96 * unitX );
        }

        private int ToPixelsY( DpiScale dpiScale, double unitY ) {
            return ( int )( dpiScale.PixelsPerInchY / 96 * unitY );
        }

        /// <summary>
        /// Inverse of ToPixelsX without rounding: 300 pixels at 144 ppi gives 200 units.
        /// </summary>
        private double FromPixelsX( DpiScale dpiScale, double pixelsX ) {
            return 96 / dpiScale.PixelsPerInchX * pixelsX;
        }

        private double FromPixelsY( DpiScale dpiScale, double pixelsY ) {
            return 96 / dpiScale.PixelsPerInchY * pixelsY;
        }
        /* public */

        public void SettingsToWindow( Window windowPosition, bool useParentMonitor ) {
            SettingsToWindow( windowPosition, null, null, useParentMonitor );
        }

        public void SettingsToWindow( Window windowPosition, int defaultWidth, int defaultHeight ) {
            SettingsToWindow( windowPosition, defaultWidth, defaultHeight, false );
        }

        public void SettingsToWindow(
            Window windowPosition,
            int? defaultWidth = null, int? defaultHeight = null,
            bool useParentMonitor = false ) {
            // Monitors are enumerated fresh on each call, so a saved monitor that is no longer
            // attached simply finds no match.
            Monitor.MonitorCollection monitors =
                Monitor.FetchMonitors();

            Monitor ownMonitor = null;
            var lastMonitorName = ScreenName;

            // Any exception during monitor lookup is swallowed; ownMonitor then stays null and the
            // primary monitor is used.
            try {
                Monitor ownMonitorByParent = null;
                var ownMonitorPrevious = monitors.FirstOrDefault( monitor => string.Equals( lastMonitorName, monitor.Name, StringComparison.OrdinalIgnoreCase ) );

                if( useParentMonitor ) {
                    var windowOwner = windowPosition.Owner;

                    if( windowOwner != null ) {
                        var dpiScale = VisualTreeHelper.GetDpi( windowOwner );
                        var windowPositionRect = WindowPositionPixels( dpiScale, windowOwner );
                        ownMonitorByParent = monitors.FromWindowPosition( windowPositionRect );
                    }

                    // When the owner's monitor differs from the saved one, the saved position is
                    // cleared and persisted, so the window is later centred on the new monitor
                    // instead of using an offset meant for another screen.
                    if( !string.Equals( ownMonitorByParent?.Name, ownMonitorPrevious?.Name ) ) {
                        Top = null;
                        Left = null;
                    }
                }

                // The owner's monitor takes priority over the saved one.
                ownMonitor = ownMonitorByParent ?? ownMonitorPrevious;
            } catch {
            }
            if( ownMonitor == null ) {
                ownMonitor = monitors.Primary;
            }

            // All conversions below use the chosen monitor's DPI rather than the window's current
            // DPI.
            var dpi = ownMonitor.DPI;

            // Saved offsets are added to the working-area corner, e.g. 1920 + 100 = 2020. A null
            // offset makes the sum null, so the window's current position is used only until the
            // centring step below replaces it.
            Rect defaultWindowPosition = new Rect(
                CoerceValue( ownMonitor.WorkingArea.Left + Left, null, ToPixelsX( dpi, windowPosition.Left ), 0 ),
                CoerceValue( ownMonitor.WorkingArea.Top + Top, null, ToPixelsY( dpi, windowPosition.Top ), 0 ),
                CoerceValue( Width, defaultWidth, ToPixelsX( dpi, windowPosition.Width ), 300 ),
                CoerceValue( Height, defaultHeight, ToPixelsY( dpi, windowPosition.Height ), 250 )
            );

            // With no MinWidth set, a width under 100 pixels is treated as unusable and reset to
            // 300; otherwise the width is raised to MinWidth in pixels.
            if( windowPosition.MinWidth == 0 ) {
                if( defaultWindowPosition.Width < 100 ) {
                    defaultWindowPosition.Width = 300;
                }
            } else {
                if( defaultWindowPosition.Width < ToPixelsX( dpi, windowPosition.MinWidth ) ) {
                    defaultWindowPosition.Width = ToPixelsX( dpi, windowPosition.MinWidth );
                }
            }

            if( windowPosition.MinHeight == 0 ) {
                if( defaultWindowPosition.Height < 100 ) {
                    defaultWindowPosition.Height = 250;
                }
            } else {
                if( defaultWindowPosition.Height < ToPixelsY( dpi, windowPosition.MinHeight ) ) {
                    defaultWindowPosition.Height = ToPixelsY( dpi, windowPosition.MinHeight );
                }
            }

            // MaxWidth is only applied when it is finite.
            if( !double.IsInfinity( windowPosition.MaxWidth ) ) {
                if( defaultWindowPosition.Width > ToPixelsX( dpi, windowPosition.MaxWidth ) ) {
                    defaultWindowPosition.Width = ToPixelsX( dpi, windowPosition.MaxWidth );
                }
            }

            if( !double.IsInfinity( windowPosition.MaxHeight ) ) {
                if( defaultWindowPosition.Height > ToPixelsY( dpi, windowPosition.MaxHeight ) ) {
                    defaultWindowPosition.Height = ToPixelsY( dpi, windowPosition.MaxHeight );
                }
            }

            // Centres horizontally by offsetting by the difference; a working area of left 0 and
            // width 1920 with an 800-pixel window gives left 560.
            if( Left == null ) {
                defaultWindowPosition.Offset( ownMonitor.WorkingArea.Left + ( ownMonitor.WorkingArea.Width - defaultWindowPosition.Width ) / 2 - defaultWindowPosition.Left, 0 );
            }

            if( Top == null ) {
                defaultWindowPosition.Offset( 0, ownMonitor.WorkingArea.Top + ( ownMonitor.WorkingArea.Height - defaultWindowPosition.Height ) / 2 - defaultWindowPosition.Top );
            }
            // First shrink to fit the working area, then slide back inside. The top and left
            // checks run last so that the top-left corner stays visible.
            if( defaultWindowPosition.Width > ownMonitor.WorkingArea.Width ) {
                defaultWindowPosition.Width = ownMonitor.WorkingArea.Width;
            }

            if( defaultWindowPosition.Height > ownMonitor.WorkingArea.Height ) {
                defaultWindowPosition.Height = ownMonitor.WorkingArea.Height;
            }

            if( defaultWindowPosition.Right > ownMonitor.WorkingArea.Right ) {
                defaultWindowPosition.Offset( ownMonitor.WorkingArea.Right - defaultWindowPosition.Right, 0 );
            }

            if( defaultWindowPosition.Bottom > ownMonitor.WorkingArea.Bottom ) {
                defaultWindowPosition.Offset( 0, ownMonitor.WorkingArea.Bottom - defaultWindowPosition.Bottom );
            }

            if( defaultWindowPosition.Top < ownMonitor.WorkingArea.Top ) {
                defaultWindowPosition.Offset( 0, ownMonitor.WorkingArea.Top - defaultWindowPosition.Top );
            }

            if( defaultWindowPosition.Left < ownMonitor.WorkingArea.Left ) {
                defaultWindowPosition.Offset( ownMonitor.WorkingArea.Left - defaultWindowPosition.Left, 0 );
            }

            // Trims any part still outside the working area.
            defaultWindowPosition.Intersect( ownMonitor.WorkingArea );

            // Pixels are converted back to DIPs with the monitor's DPI before being assigned to
            // the window.
            windowPosition.Left = FromPixelsX( dpi, defaultWindowPosition.Left );
            windowPosition.Top = FromPixelsY( dpi, defaultWindowPosition.Top );
            windowPosition.Width = FromPixelsX( dpi, defaultWindowPosition.Width );
            windowPosition.Height = FromPixelsY( dpi, defaultWindowPosition.Height );


            // Must run after the bounds are set, because it compares the new Left and Top with
            // other windows.
            ShiftForOverlap( dpi, windowPosition );

            // A minimised window is restored as Normal so it never reopens minimised; maximised is
            // kept.
            switch( State ) {
                case WindowState.Normal:
                case WindowState.Minimized:
                    windowPosition.WindowState = WindowState.Normal;
                    break;

                case WindowState.Maximized:
                    windowPosition.WindowState = WindowState.Maximized;
                    break;
            }
        }

        public void WindowToSettings( Window windowPosition ) {
            Monitor.MonitorCollection monitors = Monitor.FetchMonitors();

            // DPI is taken from the window itself, matching how SettingsToWindow converts with the
            // chosen monitor's DPI.
            var dpiScale = VisualTreeHelper.GetDpi( windowPosition );

            var windowPositionRect = WindowPositionPixels( dpiScale, windowPosition );

            Monitor monitor = monitors.FromWindowPosition( windowPositionRect );

            // State, index and name are always written; position and size only in Normal state, so
            // a maximised or minimised window keeps its last normal-state values.
            State = windowPosition.WindowState;
            ScreenNumber = monitor.Index;
            ScreenName = monitor.Name;

            if( windowPosition.WindowState == WindowState.Normal ) {
                // The position is stored relative to the working area, so the offset survives a
                // monitor moving to different desktop coordinates.
                Top = windowPositionRect.Top - monitor.WorkingArea.Top;
                Left = windowPositionRect.Left - monitor.WorkingArea.Left;
                Width = windowPositionRect.Width;
                Height = windowPositionRect.Height;
            }
        }

        private void ShiftForOverlap( DpiScale dpiScale, Window windowPosition ) {
            if( windowPosition.WindowState != WindowState.Normal ) {
                return;
            }

            // A 10-pixel step in DIPs, using the X factor for both axes; at 144 ppi this is about
            // 6.67 units.
            var tolerance = FromPixelsX( dpiScale, 10 );

            bool positive = true;

            foreach( Window window in Application.Current.Windows.OfType<Window>() ) {
                // Skips windows with a parent, hidden windows, windows not in Normal state, and
                // windows whose top-left corner is farther away than the tolerance.
                if( window.Parent != null || !window.IsVisible || window.WindowState != WindowState.Normal || !IsTopLeftWithinDistance( window, windowPosition, tolerance ) ) {
                    continue;
                }

                // Moves alternately down-right and up-left for each match. Each move changes
                // windowPosition, so later windows are compared against the shifted corner.
                if( positive ) {
                    windowPosition.Top += tolerance;
                    windowPosition.Left += tolerance;
                } else {
                    windowPosition.Top -= tolerance;
                    windowPosition.Left -= tolerance;
                }
                positive = !positive;
            }
        }

        /// <summary>
        /// Compares squared Euclidean distance to avoid a square root; dx 3 and dy 4 give 25,
        /// within a tolerance of 5 or more.
        /// </summary>
        private static bool IsTopLeftWithinDistance( Window window1, Window window2, double tolerance ) {
            double dx = window1.Left - window2.Left;
            double dy = window1.Top - window2.Top;

            return ( ( dx * dx ) + ( dy * dy ) <= ( tolerance * tolerance ) );
        }
    }
}
