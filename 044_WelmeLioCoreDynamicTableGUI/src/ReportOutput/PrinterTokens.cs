/*
 * Exposes the printer's source name and current page number, read afresh on each access, for the
 * <%DocumentName%> and <%PageNumber%> header and footer tokens.
 */
namespace WelmeLio.Core.DynamicTable.GUI.ReportOutput
{
  public class PrinterTokens
  {
    private readonly Printer _printerSource;

    public PrinterTokens(Printer printerSource)
    {
      _printerSource = printerSource;
    }

    public string DocumentName
    {
      get { return _printerSource.Source.Name; }
    }

    public int PageNumber
    {
      get { return _printerSource.PageNumber; }
    }
  }
}
