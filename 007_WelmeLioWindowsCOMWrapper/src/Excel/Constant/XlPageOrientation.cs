/*
 * Holds two Excel print-setup enums, one for page orientation and one for where comments print.
 * Each number must equal Excel's own value for that setting, so the members must not be
 * renumbered.
 */
namespace WelmeLio.Windows.COMWrapper.Excel.Constant
{
    /*
     * Excel Constants Enumeration
     * https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.excel?view=excel-pia
     */
    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2
    }

    /*
     * Excel Constants Enumeration
     * https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.excel?view=excel-pia
     */
    public enum XlPrintLocation
    {
        xlPrintInPlace = 16,
        xlPrintNoComments = -4142,
        xlPrintSheetEnd = 1
    }
}
