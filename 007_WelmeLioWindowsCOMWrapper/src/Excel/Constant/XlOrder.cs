/*
 * Lists Excel's print page-order codes, down-then-over or over-then-down, and the values must stay
 * equal to Excel's.
 */
namespace WelmeLio.Windows.COMWrapper.Excel.Constant
{
    /*
     * Excel Constants Enumeration
     * https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.excel?view=excel-pia
     */
    public enum XlOrder
    {
        xlDownThenOver = 1,
        xlOverThenDown = 2
    }
}
