/*
 * Holds default text output settings: encoding, cell and line separators, whether to append an
 * extra line, and a maximum cell size. Other code reads them publicly, but they can be set only
 * from inside the assembly.
 */
using System;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Extensions;

namespace DataTools.WPFGUI.Model
{
  public class ToolDefaultValues
  {
    private TextFileEncoding.EncodingSupported  _encoding;
    private LineBreak.Format                    _cellSeparator;
    private LineBreak.Format                    _lineSeparator;
    private Boolean                             _appendExtraLine;
    private Int32                               _maxCellSize;


    /// <summary>
    /// Sets nothing, so every value starts at its type default, such as enum zero, false and 0.
    /// </summary>
    public ToolDefaultValues()
    {
    }

    public TextFileEncoding.EncodingSupported Encoding
    {
      get { return _encoding; }
      internal set { _encoding = value; }
    }

    public LineBreak.Format CellSeparator
    {
      get { return _cellSeparator; }
      internal set { _cellSeparator = value; }
    }

    public LineBreak.Format LineSeparator
    {
      get { return _lineSeparator; }
      internal set { _lineSeparator = value; }
    }

    public Boolean AppendExtraLine
    {
      get { return _appendExtraLine; }
      internal set { _appendExtraLine = value; }
    }

    public Int32 MaxCellSize
    {
      get { return _maxCellSize; }
      internal set { _maxCellSize = value; }
    }
  }
}
