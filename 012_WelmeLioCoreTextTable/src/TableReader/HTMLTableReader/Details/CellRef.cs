/*
 * Mutable slot for one column of HTMLDataReader's current row: the cell's text and how many rows
 * its rowspan still covers.
 */
using System;

namespace WelmeLio.Core.TextTable.TableReader.HTMLTableReader.Details
  {
  public class CellRef
    {
    internal CellRef()
      {
      }

    public String Value
      {
      get { return _strValue; }
      set { _strValue = value; }
      }

    public Int32 RepeatCount
      {
      get { return _intRepeatCount; }
      set { _intRepeatCount = value; }
      }

    private String _strValue;
    private Int32 _intRepeatCount;
    }
  }
