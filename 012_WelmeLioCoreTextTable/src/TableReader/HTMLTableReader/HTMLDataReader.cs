/*
 * Reads rows of cell text from an HTML table one at a time, pulling elements from a single
 * forward-only HTMLIterator enumeration that every reading method shares. The first Read or header
 * access finds the table start with the given ElementIdentifier, then takes the first row as
 * header names or generates names and replays that row as data. Each row goes into one reused list
 * of CellRef slots: colspan copies a cell across columns, and rowspan carries its text into later
 * rows by counting down RepeatCount. The element that ends one scan is kept in _lastElement so the
 * next scan starts from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.TextTable.TableReader.HTMLTableReader.Details;

namespace WelmeLio.Core.TextTable.TableReader.HTMLTableReader
  {
  public class HTMLDataReader : IDisposable
    {
    /// <summary>
    /// Uses Encoding.Default unless a byte order mark in the file names another encoding, with a 64
    /// KB read buffer.
    /// </summary>
    public HTMLDataReader(String strFileName, ElementIdentifier openIdentifier, Boolean bFirstLineHeader)
    : this(new StreamReader(strFileName, Encoding.Default, true, 65536), openIdentifier, bFirstLineHeader)
      {
      }

    public HTMLDataReader(String strFileName, Encoding encFile, ElementIdentifier openIdentifier, Boolean bFirstLineHeader)
    : this(new StreamReader(strFileName, encFile, false, 65536), openIdentifier, bFirstLineHeader)
      {
      }

    public HTMLDataReader(TextReader textReader, ElementIdentifier openIdentifier, Boolean bFirstLineHeader)
      {
      _textCleaner.PreserveNewLines = true;

      _bFirstLineHeader = bFirstLineHeader;
      _openIdentifier = openIdentifier;

      _textReader = textReader;
      _htmlIterator = new HTMLIterator();
      // The enumeration is created once and never restarted, so reading only moves forward through
      // the source.
      _enumElements = _htmlIterator.ProcessSource(_textReader).GetEnumerator();
      }

    public void Dispose()
      {
      DisposeObject(true);
      GC.SuppressFinalize(this);
      }

    /// <summary>
    /// The text reader is disposed only on an explicit Dispose call; from the finalizer just the
    /// flag is set.
    /// </summary>
    protected virtual void DisposeObject(Boolean bDisposing)
      {
      if(!_bDisposed)
        {
        if(bDisposing)
          {
          if(_textReader != null)
            {
            _textReader.Dispose();
            _textReader = null;
            }
          }
        }
      _bDisposed = true;
      }
    protected Boolean Disposed
      { get { return _bDisposed; } }

    protected void _CheckDisposed()
      {
      if(_bDisposed)
        throw new ObjectDisposedException(this.GetType().FullName);
      }

    ~HTMLDataReader()
      {
      DisposeObject(false);
      }

    public void Close()
      {
      Dispose();
      }

    public Boolean FirstLineHeader
      { get { return _bFirstLineHeader; } }

    public Int32 LineNumber
      { get { return _nLineNumber; } }

    public HeaderCollection Headers
      {
      get
        {
        EnsureHeader();

        return _hcHeaders;
        }
      }

    public String this[Int32 nColumn]
      { get { return GetValue(nColumn); } }

    public String this[String strColumn]
      { get { return GetValue(strColumn); } }

    /// <summary>
    /// EnsureHeader runs first because it may read the first row itself; when that row is data, the
    /// skip flag makes ReadNextLine hand the same row back here.
    /// </summary>
    public Boolean Read()
      {
      Boolean bRetVal = false;

      EnsureHeader();

      if(ReadNextLine())
        {
        _nLineNumber += 1;

        bRetVal = true;
        }

      return bRetVal;
      }

    /// <summary>
    /// Advances the shared element enumeration by a single element; the line number and current
    /// cells stay as they are.
    /// </summary>
    public Boolean Skip()
      {
      EnsureHeader();

      return _enumElements.MoveNext();
      }

    public String GetName(Int32 nColumn)
      {
      EnsureHeader();

      return _hcHeaders[nColumn].Name;
      }

    public Int32 GetOrdinal(String strColumn)
      {
      EnsureHeader();

      return _hcHeaders.IndexOf(strColumn);
      }

    /// <summary>
    /// After a row has been read this is that row's slot count, colspan copies included; before
    /// that it falls back to the header count.
    /// </summary>
    public Int32 FieldCount
      {
      get
        {
        if(_astrCurrentLine != null)
          return _astrCurrentLine.Count;

        EnsureHeader();

        return _hcHeaders.Count;
        }
      }

    public String GetValue(Int32 nColumn)
      {
      return _astrCurrentLine[nColumn].Value;
      }

    public String GetValue(String strColumn)
      {
      return _astrCurrentLine[GetOrdinal(strColumn)].Value;
      }

    public String[] GetValues()
      {
      return _astrCurrentLine.Select(cell => cell.Value).ToArray();
      }

    /// <summary>
    /// The caller's buffer is cleared first, so afterward it holds only the current row.
    /// </summary>
    public Int32 GetValues(IList<String> rowBuffer)
      {
      Int32 nLen = 0;

      rowBuffer.Clear();

      for(; nLen < _astrCurrentLine.Count; nLen++)
        rowBuffer.Add(_astrCurrentLine[nLen].Value);

      return rowBuffer.Count;
      }

    public Boolean IsEmpty(Int32 nColumn)
      {
      return GetValue(nColumn).Length == 0;
      }

    public Boolean IsEmpty(String strColumn)
      {
      return GetValue(strColumn).Length == 0;
      }

    /// <summary>
    /// FindRoot runs whenever _rootElement is null, including after ReadNextLine has cleared it at
    /// a table's end. If no row can be read, _hcHeaders stays null and Headers returns null.
    /// </summary>
    private void EnsureHeader()
      {
      if(_rootElement == null)
        _rootElement = FindRoot();

      if(_hcHeaders == null)
        {
        if(ReadNextLine())
          {
          if(_bFirstLineHeader)
            {
            _hcHeaders = new HeaderCollection(this, _astrCurrentLine.Select(cell => cell.Value));
            }
          else
            {
            // Generated names take the first row's width, and that row is kept for the next Read
            // to return.
            _hcHeaders = new HeaderCollection(this, _astrCurrentLine.Count);

            _bSkipNextRead = true;
            }
          }
        }
      }

    private Boolean ReadNextLine()
      {
            
            /*
            Expected HTML Structure
            -------------
            <table cellspacing="0" cellpadding="0" border="0" width="100%">
              <tr>
                <td class="dota1" colspan="10">DOTA</td>
              </tr>
              <tr>
                <td class="heroHead">Hero</td>
                <td class="rankHead">Position</td>
                <td class="rankHead">Strength</td>
                <td class="apvHead">Turn Rank</td>
                <td class="apvHead">Diff</td>
                <td class="rankHead">Agility</td>
                <td class="apvHead">Turn Rank</td>
                <td class="apvHead">Diff</td>
                <td class="rankHead">Intelligence</td>
                <td class="apvHead">Turn Rank</td>
                <td class="apvHead">Diff</td>
              </tr>
              <tr>
                <td align="left" nowrap ><a href="hero.aspx?hero=Huskar">Huskar</a></td>
                <td align="center">strength</td>
                <td align="center">1</td>
                <td align="center">1</td>
                <td align="center">0</td>
                <td align="center">8</td>
                <td align="center">1</td>
                <td align="center">-7</td>
                <td align="center">6</td>
                <td align="center">1</td>
                <td align="center">-5</td>
              </tr>
            </table>
             */

      if(_rootElement == null)
        return false;

      // A row ended by the table's closing tag instead of a row tag is still returned once; the
      // next call sees that tag here and ends the table.
      if(_lastElement is HTMLElementClose && _lastElement.NameID == TagID.table)
        {
        _rootElement = null;
        return false;
        }

      if(_bSkipNextRead)
        {
        _bSkipNextRead = false;
        return true;
        }

      // The first row fixes the column count for the whole table; later rows only overwrite these
      // slots, and cells beyond that width are dropped.
      if(_astrCurrentLine == null)
        {
        Int32 nColSpan;
        Int32 nRowSpan;
        String strCell;

        _astrCurrentLine = new List<CellRef>();
        while(MoveNextCell())
          {
          strCell = ReadCellContent();

          nColSpan = GetColumnSpan(_lastCellOpenElement);
          nRowSpan = GetRowSpan(_lastCellOpenElement);

          // Example: <td colspan="2" rowspan="3">A</td><td>B</td> gives slots A(3), A(3), B(1),
          // the number being RepeatCount. A colspan of zero or less adds no slot.
          for(; nColSpan > 0; nColSpan--)
            _astrCurrentLine.Add(new CellRef() { Value = strCell, RepeatCount = nRowSpan });
          }
        }
      else
        {
        Int32 nColSpan;
        Int32 nRowSpan;
        String strCell;
        Int32 nColumn = 0;
        Boolean bCellRead = false;

        while(MoveNextCell())
          {
          strCell = ReadCellContent();
          bCellRead = true;

          nColSpan = GetColumnSpan(_lastCellOpenElement);
          nRowSpan = GetRowSpan(_lastCellOpenElement);

          // Slots still covered by a rowspan are skipped and counted down. Continuing the example,
          // a next row <td>C</td> takes the A slots from 3 to 2 and puts C in the third; the row
          // after takes them to 1, and the one after that overwrites them, so rowspan 3 covers
          // three rows.
          while(nColumn < _astrCurrentLine.Count)
            {
            if(_astrCurrentLine[nColumn].RepeatCount > 1)
              {
              _astrCurrentLine[nColumn].RepeatCount -= 1;

              nColumn += 1;
              continue;
              }
            break;
            }

          // RepeatCount takes the raw rowspan; a value of 1 or less leaves the slot free on the
          // next row.
          while(nColSpan > 0 && nColumn < _astrCurrentLine.Count)
            {
            _astrCurrentLine[nColumn].Value = strCell;
            _astrCurrentLine[nColumn].RepeatCount = nRowSpan;

            nColSpan -= 1;
            nColumn += 1;
            }
          }
        // No cell before the table closed or the source ended means there are no more rows.
        if(!bCellRead && (_bSourceEnded || (_lastElement is HTMLElementClose && _lastElement.NameID == TagID.table)))
          {
          _rootElement = null;
          return false;
          }

        // Columns the row did not fill and no rowspan covers are blanked, so a short row never
        // shows values left over from the row before.
        while(nColumn < _astrCurrentLine.Count)
          {
          // Covered slots are counted down here too, so a carried value lasts the same number of
          // rows whether or not a row reached that column.
          if(_astrCurrentLine[nColumn].RepeatCount > 1)
            _astrCurrentLine[nColumn].RepeatCount -= 1;
          else
            {
            _astrCurrentLine[nColumn].Value = String.Empty;
            _astrCurrentLine[nColumn].RepeatCount = 1;
            }

          nColumn += 1;
          }
        }

      return true;
      }

    /// <summary>
    /// Passes the identifier each element as an opening tag (null for any other kind) and the
    /// number of opening tr tags seen so far. Returns null if the stream ends without a match, and
    /// ReadNextLine then reports no rows.
    /// </summary>
    private HTMLElementOpen FindRoot()
      {
      HTMLElementOpen elePrevRoot;
      Int32 nIdx = 0;

      while(_enumElements.MoveNext())
        {
        elePrevRoot = _enumElements.Current as HTMLElementOpen;
        if(_openIdentifier.IsMatch(elePrevRoot, nIdx))
          return elePrevRoot;

        if(elePrevRoot != null && elePrevRoot.NameID == TagID.tr)
          nIdx += 1;
        }

      return null;
      }

    /// <summary>
    /// ReadCellContent may already have consumed the next opening td, th or tr and left it in
    /// _lastElement, so that tag is handled first without advancing the enumeration.
    /// </summary>
    private Boolean MoveNextCell()
      {
      if(_lastElement != null && _lastElement.Structure == StructureType.TagOpen)
        {
        switch(_lastElement.NameID)
          {
          case TagID.td:
          case TagID.th:
            _lastCellOpenElement = _lastElement as HTMLElementOpen;
            _lastElement = null;
            return true;

          case TagID.tr:
            _lastElement = null;
            return false; // Received a new line element - time to stop
          }
        }
      while(_enumElements.MoveNext())
        {
        switch(_enumElements.Current.Structure)
          {
          case StructureType.TagOpen:
            {
            switch(_enumElements.Current.NameID)
              {
              case TagID.td:
              case TagID.th:
                _lastElement = _enumElements.Current;
                _lastCellOpenElement = _lastElement as HTMLElementOpen;
                return true;

              case TagID.tr:
                // An opening tr ends the row only right after a cell tag; after the table start or
                // a closing tr it is recorded and the scan goes on into that row's cells.
                if(_lastElement != null && (_lastElement.NameID == TagID.td || _lastElement.NameID == TagID.th))
                  {
                  _lastElement = null;
                  return false; // Received a new line element - time to stop
                  }

                _lastElement = _enumElements.Current;
                break;
              }
            break;
            }

          case StructureType.TagClose:
            {
            switch(_enumElements.Current.NameID)
              {
              case TagID.html:
              case TagID.th:
              case TagID.td:
              case TagID.table:
              case TagID.tr:
                // The closing tag is kept so ReadNextLine can tell a table close from a row close.
                _lastElement = _enumElements.Current;

                return false; // Received a new line element - time to stop
              }
            _lastElement = _enumElements.Current;
            break;
            }
          }
        }

      // Recorded so ReadNextLine can stop when a row at the end of the stream found no cells.
      _bSourceEnded = true;
      return false;
      }

    /// <summary>
    /// Gathers text until the cell's closing tag or the next cell or row tag, including text inside
    /// nested tags such as links. A br adds a newline, and closing a block element adds one unless
    /// the text already ends in whitespace; the result passes through TextCleaner.
    /// </summary>
    private String ReadCellContent()
      {
      String strRetVal = String.Empty;
      Boolean bContinue = true;

      _cellBuffer.Length = 0;

      while(bContinue && _enumElements.MoveNext())
        {
        switch(_enumElements.Current.Structure)
          {
          case StructureType.TagOpen:
            {
            switch(_enumElements.Current.NameID)
              {
              case TagID.td:
              case TagID.th:
              case TagID.tr:
                // A new cell or row opened before this cell closed; the tag is saved so
                // MoveNextCell starts from it.
                _lastElement = _enumElements.Current;
                bContinue = false;
                break;

              case TagID.br:
                _cellBuffer.Append('\n');
                break;
              }
            break;
            }

          case StructureType.Text:
            _cellBuffer.Append(_enumElements.Current.Content);
            break;

          case StructureType.TagClose:
            {
            switch(_enumElements.Current.NameID)
              {
              case TagID.th:
              case TagID.td:
                _lastElement = _enumElements.Current;
                bContinue = false;
                break;

              default:
                if(TagFormat.IsBlock(_enumElements.Current.NameID))
                  {
                  if(!_cellBuffer.EndsWithAny(Char.IsWhiteSpace))
                    _cellBuffer.Append('\n');
                  }
                break;
              }
            break;
            }
          }
        }

      strRetVal = _textCleaner.CleanText(_cellBuffer.ToString());
      _cellBuffer.Length = 0;

      return strRetVal;
      }

    /// <summary>
    /// Only opening td and th tags carry a span; anything else, or a colspan that does not parse as
    /// an integer, counts as 1.
    /// </summary>
    private Int32 GetColumnSpan(HTMLElement htmlElement)
      {
      switch((htmlElement as HTMLElementOpen)?.NameID)
        {
        case TagID.td:
        case TagID.th:
          var eleOpen = (HTMLElementOpen)htmlElement;

          if(Int32.TryParse(eleOpen.ParsedParameters["colspan"], out var nLen))
            return Math.Min(nLen, MaxColumnSpan); // HTML clamps colspan values above 1000 to 1000
          break;
        }

      return 1; // Standard Length
      }

    private Int32 GetRowSpan(HTMLElement htmlElement)
      {
      switch((htmlElement as HTMLElementOpen)?.NameID)
        {
        case TagID.td:
        case TagID.th:
          var eleOpen = (HTMLElementOpen)htmlElement;

          if(Int32.TryParse(eleOpen.ParsedParameters["rowspan"], out var nLen))
            return nLen;
          break;
        }

      return 1; // Standard Length
      }

    #region --Private Members--
    private const Int32 MaxColumnSpan = 1000;

    private Boolean _bDisposed;
    private readonly Boolean _bFirstLineHeader;
    private Int32 _nLineNumber = -1;

    private TextReader _textReader;
    private readonly ElementIdentifier _openIdentifier;
    private readonly HTMLIterator _htmlIterator;
    private readonly IEnumerator<HTMLElement> _enumElements;
    private readonly TextCleaner _textCleaner = new TextCleaner();
    private readonly StringBuilder _cellBuffer = new StringBuilder();
    private HeaderCollection _hcHeaders;
    /// <summary>
    /// Set when the first row only sized the generated headers, so the next ReadNextLine returns
    /// that row again instead of reading on.
    /// </summary>
    private Boolean _bSkipNextRead;
    private Boolean _bSourceEnded;

    /// <summary>
    /// One list reused for every row; its slots are updated in place, so each new row replaces the
    /// previous row's values.
    /// </summary>
    private List<CellRef> _astrCurrentLine;

    // Elements matching current state
    private HTMLElementOpen _rootElement;
    /// <summary>
    /// The element that stopped the last scan, passed from ReadCellContent or MoveNextCell to the
    /// next call and set to null once an opening tag in it has been used.
    /// </summary>
    private HTMLElement _lastElement;
    private HTMLElementOpen _lastCellOpenElement;
    #endregion --Private Members--
    }
  }
