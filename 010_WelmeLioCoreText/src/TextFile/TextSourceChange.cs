/*
 * Carries event data for a change to a line-based text source: an action of Reset, Added or
 * Deleted and the first and last line the change covers.
 */
using System;

namespace WelmeLio.Core.Text.TextFile
{
  public class TextSourceChange : System.EventArgs
  {
    public enum Action
    {
      Reset,
      Added,
      Deleted,
    }

    private readonly Action actChange;
    private readonly int nFirstLine;
    private readonly int nLastLine;

    public TextSourceChange(Action actChange, int nFirstLine, int nLastLine)
    {
      this.actChange = actChange;
      this.nFirstLine = nFirstLine;
      this.nLastLine = nLastLine;
    }

    public Action Change
    {
      get
      {
        return actChange;
      }
    }

    public int FirstLine
    {
      get
      {
        return nFirstLine;
      }
    }

    public int LastLine
    {
      get
      {
        return nLastLine;
      }
    }

    /// <summary>
    /// This is the difference of the two bounds, so FirstLine 3 and LastLine 7 give 4.
    /// </summary>
    public int NumberLines
    {
      get
      {
        return nLastLine - nFirstLine;
      }
    }
  }
}
