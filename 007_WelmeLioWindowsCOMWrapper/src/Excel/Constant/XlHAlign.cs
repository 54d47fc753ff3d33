/*
 * Lists Excel's horizontal alignment codes, and each number must stay equal to Excel's own value
 * for that alignment.
 */
namespace WelmeLio.Windows.COMWrapper.Excel.Constant
{
    /*
     * Excel Constants Enumeration
     * https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.excel?view=excel-pia
     */
    public enum XlHAlign
    {
        xlHAlignGeneral = 1,
        xlHAlignLeft = -4131,
        xlHAlignCenter = -4108,
        xlHAlignRight = -4152
    }
}
