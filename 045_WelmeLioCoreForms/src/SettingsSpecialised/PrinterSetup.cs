using WelmeLio.Core.Forms.Printing;
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.SettingsSpecialised
{
    /// <summary>
    /// For storing and managing settings to do with printing
    /// </summary>
    public class PrinterSetup
    {
	    /// <summary>
	    /// Printer presence is looked up once per process. After the first call, HavePrinters
	    /// returns the cached answer, so printers added later are not seen.
	    /// </summary>
	    static private bool _bHavePrinters = false;
	    static private bool _bRefreshPrinters = true;

		// -------------------------------------

		/// <summary>
		/// Checks to see if the user has any printers. Not a perfect test, but it will do
		/// </summary>
		/// <returns>True if there are printers, false if it is assumed that there are not printers</returns>
        public static bool HavePrinters()
        {
            if (_bRefreshPrinters)
            {
                // The flag is cleared before the lookup, so a failing lookup is not retried on
                // later calls.
                _bRefreshPrinters = false;
                try
                {
                    _bHavePrinters = (PrinterSettings.InstalledPrinters.Count > 0);
                }
                catch (System.Exception)
                {
                    // Any exception from the installed printer list counts as having no printers.
                    _bHavePrinters = false;
                }
            }

            return (_bHavePrinters);
        }

	    // ---------------------------------

		/// <summary>
		/// Loads settings from the user preference file
		/// </summary>
		/// <param name="ssSettings">Settings to save to</param>
		/// <param name="strPath">Path to save to. For example: 'Page Printer'</param>
		/// <param name="pdTarget">Printer</param>
		/// <param name="paperMeasure">Optional: Measurements for the page</param>
	    public static void Printing_LoadSettings(Architecture.Settings.Setting ssSettings, string strPath, PrintDocument pdTarget, PaperMeasure paperMeasure)
	    {
		    // Keys missing from the stored settings fall back to the document's current page
		    // settings, so a first load keeps the printer's own defaults.
		    Architecture.Settings.Setting ssLoad = ssSettings.AddPath(strPath);

		    pdTarget.DefaultPageSettings.Landscape = ssLoad.GetValue<bool>("Landscape", false);

		    // Paper source
		    PaperSource psLoad = new PaperSource();
		    // A new PaperSource is built and assigned whole. Each value comes from the stored
		    // settings or from the current source.
		    psLoad.RawKind = ssLoad.GetValue<int>(@"PaperSource\RawKind", pdTarget.DefaultPageSettings.PaperSource.RawKind);
		    psLoad.SourceName = ssLoad.GetValue<string>(@"PaperSource\Name", pdTarget.DefaultPageSettings.PaperSource.SourceName);
		    pdTarget.DefaultPageSettings.PaperSource = psLoad;

		    // Paper size
            PaperSize psSize = new PaperSize();
            psSize.RawKind = ssLoad.GetValue<int>(@"PaperSize\RawKind", pdTarget.DefaultPageSettings.PaperSize.RawKind);
		    psSize.PaperName = ssLoad.GetValue<string>(@"PaperSize\Name", pdTarget.DefaultPageSettings.PaperSize.PaperName);
            psSize.Width = ssLoad.GetValue<int>(@"PaperSize\Width", pdTarget.DefaultPageSettings.PaperSize.Width);
            psSize.Height = ssLoad.GetValue<int>(@"PaperSize\Height", pdTarget.DefaultPageSettings.PaperSize.Height);

		    // PaperSize values are in hundredths of an inch, so a side under 100 (one inch) is
		    // taken as not stored. The printer's list is then searched by paper name, and if no
		    // name matches, the loaded values stay.
		    if (psSize.Width < 100 || psSize.Height < 100)
		    {
			    // Settings didn't have the size so we need to retrieve it from the list of printer paper settings
				FillPaperSizeFromList(pdTarget.PrinterSettings, psSize);
		    }

            pdTarget.DefaultPageSettings.PaperSize = psSize;

		    // Margins
		    if (paperMeasure == null)
		    {
			    return;
		    }
		    paperMeasure.PrinterMarginTop = CleanMarginSize(ssLoad.GetValue<float>(@"PaperMeasure\MarginTop", 100));
		    // Like the top margin, each margin defaults to 100 when not stored. CleanMarginSize
		    // turns any stored value over 1000 back into 100, so 2540 loads as 100.
		    paperMeasure.PrinterMarginBottom = CleanMarginSize(ssLoad.GetValue<float>(@"PaperMeasure\MarginBottom", 100));
		    paperMeasure.PrinterMarginLeft = CleanMarginSize(ssLoad.GetValue<float>(@"PaperMeasure\MarginLeft", 100));
		    paperMeasure.PrinterMarginRight = CleanMarginSize(ssLoad.GetValue<float>(@"PaperMeasure\MarginRight", 100));

		    paperMeasure.UserUnits = ssLoad.GetValue<PaperMeasure.Unit>(@"PaperMeasure\Units", PaperMeasure.Unit.Centimeters);

            // The paper measure gets the final paper size, including any width and height found in
            // the printer list, before the document's margins are passed to it.
            paperMeasure.SetPaperSize(psSize);
            paperMeasure.GetPrinterMargins(pdTarget.DefaultPageSettings.Margins);
        }

	    /// <summary>
	    /// Saves settings to the user profile file
	    /// </summary>
	    /// <param name="ssSettings">Settings to save to</param>
	    /// <param name="strPath">Path to save to. For example: 'Page Printer'</param>
	    /// <param name="pdSource">Printer</param>
	    /// <param name="paperMeasure">Optional: Measurements for the page</param>
        public static void Printing_SaveSettings(Architecture.Settings.Setting ssSettings, string strPath, PrintDocument pdSource, PaperMeasure paperMeasure)
	    {
		    Architecture.Settings.Setting ssSave = ssSettings.AddPath(strPath);

		    // Existing children are removed first so keys from earlier saves do not survive. The
		    // key names written here must match those read in Printing_LoadSettings.
		    ssSave.Children.Clear();

		    ssSave["Landscape"] = pdSource.DefaultPageSettings.Landscape;

		    ssSave[@"PaperSource\RawKind"] = pdSource.DefaultPageSettings.PaperSource.RawKind;
		    ssSave[@"PaperSource\Name"] = pdSource.DefaultPageSettings.PaperSource.SourceName;

		    ssSave[@"PaperSize\RawKind"] = pdSource.DefaultPageSettings.PaperSize.RawKind;
		    ssSave[@"PaperSize\Name"] = pdSource.DefaultPageSettings.PaperSize.PaperName;
		    ssSave[@"PaperSize\Width"] = pdSource.DefaultPageSettings.PaperSize.Width;
		    ssSave[@"PaperSize\Height"] = pdSource.DefaultPageSettings.PaperSize.Height;

		    if (paperMeasure == null)
		    {
			    return;
		    }

		    ssSave[@"PaperMeasure\PageWidth"] = paperMeasure.PageWidth;
		    ssSave[@"PaperMeasure\PageHeight"] = paperMeasure.PageHeight;
		    
		    ssSave[@"PaperMeasure\MarginTop"] = paperMeasure.PrinterMarginTop;
			ssSave[@"PaperMeasure\MarginBottom"] = paperMeasure.PrinterMarginBottom;
			ssSave[@"PaperMeasure\MarginLeft"] = paperMeasure.PrinterMarginLeft;
			ssSave[@"PaperMeasure\MarginRight"] = paperMeasure.PrinterMarginRight;
			
		    ssSave[@"PaperMeasure\Units"] = paperMeasure.UserUnits;
        }

	    /// <summary>
	    /// Takes an existing paper size objects and fills in the 'width' and 'height' by comparing with settings in the list of papers from the printer
	    /// </summary>
	    /// <param name="printerSettings">Printer to get the settings from</param>
	    /// <param name="paperSize">Paper size to fill in details for</param>
	    private static void FillPaperSizeFromList(PrinterSettings printerSettings, PaperSize paperSize)
	    {
		    // Search through the list of possible paper sizes
		    foreach (PaperSize ps in printerSettings.PaperSizes)
		    {
			    if (ps.PaperName == paperSize.PaperName)
			    {
				    paperSize.RawKind = ps.RawKind;
				    paperSize.Width = ps.Width;
				    paperSize.Height = ps.Height;

				    break;
			    }
		    }
	    }

	    /// <summary>
	    /// A hack for correcting invalid print margin settings
	    /// </summary>
	    public static float CleanMarginSize(float fltRequired)
	    {
		    // Values over 1000 become 100, the same default used when a margin is missing. 1000
		    // itself and anything smaller, including negatives, pass through unchanged.
		    if (fltRequired > 1000)
		    {
			    return 100;
		    }

		    return (fltRequired);
	    }
	    // ---------------------------------
    }
}
