using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.API.API
{
    public class GDI32
    {
        /// <summary>
        /// Uncompressed pixels. With DIB_RGB_COLORS, the colour table holds literal RGB values.
        /// </summary>
        public const int BI_RGB = 0;
        public const int DIB_RGB_COLORS = 0;

        /// <summary>
        /// Nine ints and two shorts make 40 bytes with no padding, and callers set biSize to 40.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;
        }

        public struct BITMAPINFO
        {
            public BITMAPINFOHEADER bmiHeader;
            public RGBQUAD bmiColors;
        }

        public struct RGBQUAD
        {
            public int rgbBlue;
            public int rgbGreen;
            public int rgbRed;
            public int rgbReserved;
        }


        /// <summary>
        ///     Deletes a logical pen, brush, font, bitmap, region, or palette, freeing all system resources associated with the
        ///     object. After the object is deleted, the specified handle is no longer valid.
        /// </summary>
        /// <param name="hObject">A handle to a logical pen, brush, font, bitmap, region, or palette.</param>
        /// <returns>true/false</returns>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The returned bitmap owns the memory behind ppvBits, so DeleteObject invalidates that
        /// pointer. Passing IntPtr.Zero as hSection lets the system allocate it, and dwOffset is
        /// then ignored.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateDIBSection(IntPtr hdc, [In] ref BITMAPINFO pbmi, uint iUsage, out IntPtr ppvBits,
            IntPtr hSection, uint dwOffset);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateBitmap(int nWidth, int nHeight, uint nPlanes, uint nBitCount, IntPtr lpBits);

        public enum DeviceCap
        {
            PHYSICALOFFSETX = 112,
            PHYSICALOFFSETY = 113,
        }

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);

        /// <summary>
        /// With a null buffer only the size in bytes is returned.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteEnhMetaFile(IntPtr hemf);
    }
}
