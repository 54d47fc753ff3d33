/*
 * Lists Excel's vertical alignment codes; xlVAlignCenter shares -4108 with xlHAlignCenter, but the
 * two enums stay separate types.
 */
namespace WelmeLio.Windows.COMWrapper.Excel.Constant
{
    /*
     * Excel Constants Enumeration
     * https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.excel?view=excel-pia
     */
    public enum XlVAlign
    {
        xlVAlignTop = -4160,
        xlVAlignCenter = -4108,
        xlVAlignBottom = -4107
    }
}
