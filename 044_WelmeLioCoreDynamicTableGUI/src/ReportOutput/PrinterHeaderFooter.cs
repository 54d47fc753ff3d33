/*
 * Keeps one token template string per page sector and turns it into header or footer text. It does
 * this through a resolver fed with system, date-time and printer token sources.
 * ApplyStandardConfig fills in a default layout, and GetSectorText returns the resolved text for
 * one sector.
 */
#region " Imports "

using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.TokenSource;

#endregion

namespace WelmeLio.Core.DynamicTable.GUI.ReportOutput
{
  public class PrinterHeaderFooter
  {
    private readonly TokenResolver _tokenResolver;
    private readonly TokenProcessor _tpTokens;
    private readonly SortedList<PageSector, string> _slstTokens = new SortedList<PageSector, string>();

    public PrinterHeaderFooter(Printer printerSource)
    {
      _tokenResolver = new TokenResolver();
      _tpTokens = new TokenProcessor(_tokenResolver);

      _tokenResolver.Add(new SystemTokens());
      _tokenResolver.Add(new DateTimeTokens());

      // PrinterTokens keeps the printer itself rather than copied values, so the document name and
      // page number are read from it whenever they are asked for.
      _tokenResolver.Add(new PrinterTokens(printerSource));
    }

    public TokenResolver Resolver
    {
      get { return _tokenResolver; }
    }

    public string this[PageSector psSource]
    {
      set
      {
        _slstTokens[psSource] = value;
      }

      get
      {
        if (_slstTokens.TryGetValue(psSource, out var result))
        {
          return result;
        }
        else
        {
          // A sector with no template reads as empty rather than throwing.
          return string.Empty;
        }
      }
    }

    public void ApplyStandardConfig()
    {
      // Clearing first drops any custom templates, so TopCenter and TopRight end up empty.
      _slstTokens.Clear();

      _slstTokens[PageSector.TopLeft] = "<%DocumentName%>";
      _slstTokens[PageSector.BottomLeft] = "<%ShortDate%> <%ShortTime%>";
      _slstTokens[PageSector.BottomCenter] = "Page - <%PageNumber%>";
      _slstTokens[PageSector.BottomRight] = "<%UserName%>";
    }

    public string GetSectorText(PageSector psSource)
    {
      var result = string.Empty;

      // A sector with no template returns empty without calling the token processor.
      if (_slstTokens.TryGetValue(psSource, out var tokenValue))
      {
        result = _tpTokens.ResolveStringTokens(tokenValue, string.Empty);
      }

      return result;
    }

    public enum PageSector
    {
      TopLeft,
      TopCenter,
      TopRight,

      BottomLeft,
      BottomCenter,
      BottomRight,
    }
  }
}
