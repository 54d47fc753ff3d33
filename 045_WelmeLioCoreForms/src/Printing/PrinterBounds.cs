using System;
using System.Drawing;
using System.Drawing.Printing;
using WelmeLio.Windows.API.API;

namespace WelmeLio.Core.Forms.Printing
{
    /// <summary>
    /// Class used to determine and convert from inaccurate page bounds provided by the .NET
    /// drawing library.  It uses unmanaged calls the GDI to access information on 
    /// the printer and its current settings.
    /// </summary>
    public class PrinterBounds
    {
        //
        // Public Readonly Members
        //
        public readonly Rectangle Bounds;           // Area available to print on the page.
        public readonly int HardMarginLeft;         // The hard bound on the leff the printer is capable of printing.
        public readonly int HardMarginTop;          // The hard bound on the top the printer is capable of printing.


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="e">Parameters from the Print() call.</param>
        public PrinterBounds(PrintPageEventArgs e)
        {
            // The Graphics cannot be used until ReleaseHdc is called, so only the two queries run
            // in between.
            IntPtr hdc = e.Graphics.GetHdc();       // Get the device context on the printer

            // Both offsets come back in device pixels.
            HardMarginLeft = GDI32.GetDeviceCaps(hdc, GDI32.DeviceCap.PHYSICALOFFSETX);
            HardMarginTop = GDI32.GetDeviceCaps(hdc, GDI32.DeviceCap.PHYSICALOFFSETY);

            e.Graphics.ReleaseHdc(hdc);

            // Converts pixels to hundredths of an inch so they match MarginBounds, truncating.
            // Example: 100 px at 600 DPI gives 16.
            HardMarginLeft = (int)((HardMarginLeft * 100.0) / e.Graphics.DpiX);
            HardMarginTop = (int)((HardMarginTop * 100.0) / e.Graphics.DpiY);

            // Shifting by the hard margins moves the bounds from paper-edge coordinates to the
            // printable-area origin used for drawing.
            Bounds = e.MarginBounds;
            Bounds.Offset(-HardMarginLeft, -HardMarginTop);
        }
    }
}
