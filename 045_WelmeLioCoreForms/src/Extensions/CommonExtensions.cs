using System;

using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
    /// <summary>Static helper methods for forms</summary>
    public static class CommonExtensions
    {
        /// <summary>Makes an <see cref="System.String"/> with an ellipsis (...) 
        /// </summary>
        /// <remarks>For more information see:
        /// <para>Visual C# Reference</para>
        /// <para>http://msdn.microsoft.com/en-us/library/system.windows.forms.textrenderer.measuretext.aspx</para>
        ///  </remarks>
        /// <param name="strSource">The <see cref="System.String"/> to convert</param>
        /// <param name="intWidth">The width to draw to</param>
        /// <param name="fntDraw">Specifies the font to use</param>
        public static string MakeEllipsisString(string strSource, int intWidth, Font fntDraw)
        {
            // The copy matters because ModifyString writes into the string's own buffer, and the
            // literal or caller's string must not be changed in place.
            string strRet = string.Copy(strSource);
            System.Drawing.Size size;
            int intIndex;

            // Only the width limits the fit, since the height is 0. PathEllipsis removes text from
            // the middle, and the returned size is not used.
            size = System.Windows.Forms.TextRenderer.MeasureText( strRet, fntDraw, 
                new Size( intWidth, 0), 
                System.Windows.Forms.TextFormatFlags.ModifyString 
                | System.Windows.Forms.TextFormatFlags.PathEllipsis );
            // The shortened text ends at the first null character, and anything after it is old
            // content left in the buffer.
            intIndex = strRet.IndexOf('\0');
            if (intIndex != -1)
                return strRet.Substring(0, intIndex);
            return strRet;
        }
    } // CommonExtensions
} // WelmeLio.Core.Forms.Extensions
