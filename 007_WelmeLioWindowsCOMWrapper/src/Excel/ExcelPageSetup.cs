/*
 * Wraps an Excel page-setup COM object as typed properties for margins, header and footer text,
 * print titles, print area and print options. Each property reads and writes straight through the
 * base class's Binder, with no caching, so every get or set reaches the COM object. Getters cast
 * enum-typed values back to their enum types and pass numeric values through Convert.ToInt32.
 */
using System;
using WelmeLio.Windows.COMWrapper.Excel.Constant;
using WelmeLio.Windows.COMWrapper.Excel.Common;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelPageSetup : ComObject
    {
        /// <summary>
        /// The COM object is handed unchanged to the ComObject base, which supplies Binder for
        /// every property below.
        /// </summary>
        public ExcelPageSetup(object com) : base(com) { }

        private PageSetup _ps => (PageSetup)CObject;

        // Margins
        public double LeftMargin { get => Binder.LeftMargin; set => Binder.LeftMargin = value; }
        public double RightMargin { get => Binder.RightMargin; set => Binder.RightMargin = value; }
        public double TopMargin { get => Binder.TopMargin; set => Binder.TopMargin = value; }
        public double BottomMargin { get => Binder.BottomMargin; set => Binder.BottomMargin = value; }
        public double HeaderMargin { get => Binder.HeaderMargin; set => Binder.HeaderMargin = value; }
        public double FooterMargin { get => Binder.FooterMargin; set => Binder.FooterMargin = value; }

        // Headers & footers
        public string LeftHeader { get => Binder.LeftHeader; set => Binder.LeftHeader = value; }
        public string CenterHeader { get => Binder.CenterHeader; set => Binder.CenterHeader = value; }
        public string RightHeader { get => Binder.RightHeader; set => Binder.RightHeader = value; }
        public string LeftFooter { get => Binder.LeftFooter; set => Binder.LeftFooter = value; }
        public string CenterFooter { get => Binder.CenterFooter; set => Binder.CenterFooter = value; }
        public string RightFooter { get => Binder.RightFooter; set => Binder.RightFooter = value; }

        // Titles
        public string PrintTitleRows { get => Binder.PrintTitleRows; set => Binder.PrintTitleRows = value; }
        public string PrintTitleColumns { get => Binder.PrintTitleColumns; set => Binder.PrintTitleColumns = value; }

        // Print area & options
        public string PrintArea { get => Binder.PrintArea; set => Binder.PrintArea = value; }
        public bool PrintHeadings { get => Binder.PrintHeadings; set => Binder.PrintHeadings = value; }
        public bool PrintGridlines { get => Binder.PrintGridlines; set => Binder.PrintGridlines = value; }
        /// <summary>
        /// The raw value is cast straight to the enum, so a number with no named member still comes
        /// back as that number rather than failing.
        /// </summary>
        public XlPrintLocation PrintComments { get => (XlPrintLocation)Binder.PrintComments; set => Binder.PrintComments = value; }
        public bool CenterHorizontally { get => Binder.CenterHorizontally; set => Binder.CenterHorizontally = value; }
        public bool CenterVertically { get => Binder.CenterVertically; set => Binder.CenterVertically = value; }
        public XlPageOrientation Orientation { get => (XlPageOrientation)Binder.Orientation; set => Binder.Orientation = value; }
        public bool Draft { get => Binder.Draft; set => Binder.Draft = value; }
        /// <summary>
        /// Convert.ToInt32 accepts whatever numeric or boolean type the COM value arrives as: a
        /// double 2.0 gives 2, and a boolean gives 0 for false or 1 for true.
        /// </summary>
        public int FirstPageNumber { get => Convert.ToInt32(Binder.FirstPageNumber); set => Binder.FirstPageNumber = value; }
        public XlOrder Order { get => (XlOrder)Binder.Order; set => Binder.Order = value;}
        /// <summary>
        /// The same conversion applies here, so a boolean false read from Zoom is reported as 0,
        /// not as an error.
        /// </summary>
        public int Zoom { get => Convert.ToInt32(Binder.Zoom); set => Binder.Zoom = value; }
        /// <summary>
        /// The width and height page counts convert the same way and are set independently of each
        /// other and of Zoom.
        /// </summary>
        public int FitToPagesWide { get => Convert.ToInt32(Binder.FitToPagesWide); set => Binder.FitToPagesWide = value; }
        public int FitToPagesTall { get => Convert.ToInt32(Binder.FitToPagesTall); set => Binder.FitToPagesTall = value; }
    }
}
