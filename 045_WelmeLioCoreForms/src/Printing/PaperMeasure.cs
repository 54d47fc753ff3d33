using System;
using System.Drawing.Printing;

namespace WelmeLio.Core.Forms.Printing
{

    /// <summary>
    /// Convenience class for representing a paper size and margins, handles changing
    /// units.
    /// </summary>
    public class PaperMeasure
    {
        public enum Unit
        {
            Inches,
            Centimeters
        }


        //
        // Private Members
        //
        private Unit _unitUnitUser = Unit.Centimeters;      // User unit (centimeters by default)
        /// <summary>
        /// All six values are stored in tenths of a centimetre, whatever UserUnits says.
        /// </summary>
        private float _fltPageWidth;                        // Internal page width
        private float _fltPageHeight;                       // Internal page height
        private float _fltMarginTop;                        // Internal top margin
        private float _fltMarginBottom;                     // Internal bottom margin
        private float _fltMarginLeft;                       // Internal left margin
        private float _fltMarginRight;                      // Internal right margin


        /// <summary>
        /// Switching units does not rescale the stored values. The User properties simply read and
        /// write in the new unit from then on.
        /// </summary>
        public Unit UserUnits
        {
            get { return _unitUnitUser; }
            set { _unitUnitUser = value; }
        }


        //
        // Binding Properties
        //
        public float UserPageWidth { get { return InternalToUser(PageWidth); } set { PageWidth = UserToInternal(value); } }

        /// <summary>
        /// Convenience property for getting and setting the page height.
        /// </summary>
        public float UserPageHeight { get { return InternalToUser(PageHeight); } set { PageHeight = UserToInternal(value); } }

        public float UserMarginTop { get { return InternalToUser(MarginTop); } set { MarginTop = UserToInternal(value); } }

        public float UserMarginBottom { get { return InternalToUser(MarginBottom); } set { MarginBottom = UserToInternal(value); } }

        public float UserMarginLeft { get { return InternalToUser(MarginLeft); } set { MarginLeft = UserToInternal(value); } }

        public float UserMarginRight { get { return InternalToUser(MarginRight); } set { MarginRight = UserToInternal(value); } }


        /// <summary>
        /// Printer values are in hundredths of an inch, the unit PaperSize and Margins use.
        /// </summary>
        public float PrinterPageWidth { get { return InternalToPrinter(PageWidth); } set { PageWidth = PrinterToInternal(value); } }

        public float PrinterPageHeight { get { return InternalToPrinter(PageHeight); } set { PageHeight = PrinterToInternal(value); } }

        public float PrinterMarginTop { get { return InternalToPrinter(MarginTop); } set { MarginTop = PrinterToInternal(value); } }

        public float PrinterMarginBottom { get { return InternalToPrinter(MarginBottom); } set { MarginBottom = PrinterToInternal(value); } }

        public float PrinterMarginLeft { get { return InternalToPrinter(MarginLeft); } set { MarginLeft = PrinterToInternal(value); } }

        public float PrinterMarginRight { get { return InternalToPrinter(MarginRight); } set { MarginRight = PrinterToInternal(value); } }



        /// <summary>
        /// Gets or sets the width of the page in internal units.
        /// </summary>
        public float PageWidth
        {
            get { return _fltPageWidth; }

            set
            {
                // Negative values are clamped to 0.
                value = Math.Max(0, value);

                if (!Equals(_fltPageWidth, value))
                {
                    _fltPageWidth = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the height of the page in internal units.
        /// </summary>
        public float PageHeight
        {
            get { return _fltPageHeight; }

            set
            {
                value = Math.Max(0, value);

                if (!Equals(_fltPageHeight, value))
                {
                    _fltPageHeight = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the top margin in internal units.
        /// </summary>
        public float MarginTop
        {
            get { return _fltMarginTop; }

            set
            {
                value = Math.Max(0, value);

                if (!Equals(_fltMarginTop, value))
                {
                    _fltMarginTop = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the bottom margin in internal units.
        /// </summary>
        public float MarginBottom
        {
            get { return _fltMarginBottom; }

            set
            {
                value = Math.Max(0, value);

                if (!Equals(_fltMarginBottom, value))
                {
                    _fltMarginBottom = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the left margin in internal units.
        /// </summary>
        public float MarginLeft
        {
            get { return _fltMarginLeft; }

            set
            {
                value = Math.Max(0, value);

                if (!Equals(_fltMarginLeft, value))
                {
                    _fltMarginLeft = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the right margin in internal units.
        /// </summary>
        public float MarginRight
        {
            get { return _fltMarginRight; }

            set
            {
                value = Math.Max(0, value);

                if (!Equals(_fltMarginRight, value))
                {
                    _fltMarginRight = value;
                }
            }
        }


        /// <summary>
        /// Gets if there are zero margins
        /// </summary>
        /// <returns>True if there are zero margins, false otherwise.</returns>
        public bool HaveZeroMargins()
        {
            // Exact equality, so this is true only when each margin was set to 0 or to a negative
            // value.
            return _fltMarginTop == 0 && _fltMarginBottom == 0 && _fltMarginLeft == 0 && _fltMarginRight == 0;
        }


        /// <summary>
        /// Sets the paper size and user bindings to the properties from a PaperSize structure.
        /// </summary>
        /// <param name="paperSize">Paper size to set from.</param>
        public void SetPaperSize(PaperSize paperSize)
        {
            // A null argument leaves the current values unchanged.
            if (paperSize == null)
                return;

            PrinterPageWidth = paperSize.Width;
            PrinterPageHeight = paperSize.Height;
        }


        /// <summary>
        ///  Sets the margins and user bindings to the properties from a Margins object.
        /// </summary>
        /// <param name="marginsSource">Margins to set from.</param>
        /// <remarks>This doesn't set the page size, use SetPaperSize(..) to do this.</remarks>
        public void SetPrinterMargins(Margins marginsSource)
        {
            if (marginsSource == null)
                return;

            PrinterMarginTop = marginsSource.Top;
            PrinterMarginBottom = marginsSource.Bottom;
            PrinterMarginLeft = marginsSource.Left;
            PrinterMarginRight = marginsSource.Right;
        }


        /// <summary>
        /// Copies the margins from the user bindings into a Margins object.
        /// </summary>
        /// <param name="marginsTarget">Margins object to set the margins on.</param>
        public void GetPrinterMargins(Margins marginsTarget)
        {
            if (marginsTarget == null)
                return;

            // The cast truncates toward zero, so a round trip through SetPrinterMargins can come
            // back one lower when the float lands just under the whole number.
            marginsTarget.Top = (int)PrinterMarginTop;
            marginsTarget.Bottom = (int)PrinterMarginBottom;
            marginsTarget.Left = (int)PrinterMarginLeft;
            marginsTarget.Right = (int)PrinterMarginRight;
        }


        /// <summary>
        /// Example: 2.5 cm becomes 25. 8.5 in becomes 85 / 0.39375, about 215.87.
        /// </summary>
        private float UserToInternal(float fltUser)
        {
            switch (_unitUnitUser)
            {
                case Unit.Inches:
                    return (float)UnitConversion.InchesToCentimeters(fltUser * 10);

                case Unit.Centimeters:
                default:
                    return fltUser * 10;
            }
        }


        /// <summary>
        /// Example: 215.87 gives 21.587 cm, or 21.587 * 0.39375, about 8.5 in.
        /// </summary>
        private float InternalToUser(float fltInternal)
        {
            switch (_unitUnitUser)
            {
                case Unit.Inches:
                    return (float)UnitConversion.CentimetersToInches(fltInternal / 10);

                case Unit.Centimeters:
                default:
                    return fltInternal / 10;
            }
        }


        /// <summary>
        /// The inch conversion followed by / 10 turns hundredths of an inch into tenths of a
        /// centimetre. Example: 850 gives 850 / 0.39375 / 10, about 215.87.
        /// </summary>
        private float PrinterToInternal(float fltPrinter)
        {
            // Always in inches
            return (float)UnitConversion.InchesToCentimeters(fltPrinter) / 10;
        }


        /// <summary>
        /// Example: 215.87 gives 2158.7 * 0.39375, about 850.
        /// </summary>
        private float InternalToPrinter(float fltInternal)
        {
            return (float)UnitConversion.CentimetersToInches(fltInternal * 10);
        }
    }
}
