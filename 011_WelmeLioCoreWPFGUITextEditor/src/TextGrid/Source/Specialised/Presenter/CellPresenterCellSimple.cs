/*
 * Presents a cell made of one CellPresenterSegment. The text, colour, italic, bold and
 * click-parameter properties each read or write that segment, and it is the only block this
 * presenter exposes. Left alignment is stored in the base RightAlignBlockCount. Resetting clears
 * the segment to a text segment before the base reset runs.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
  public class CellPresenterCellSimple : CellPresenterBase
  {
    /// <summary>
    /// This one segment serves the presenter for its whole lifetime; ResetState reuses it rather
    /// than replacing it.
    /// </summary>
    private readonly CellPresenterSegment _cellSegement = new CellPresenterSegment();
    public CellPresenterCellSimple()
    {
    }
    public override string Text
    {
      get
      {
        return this.CellText;
      }
      set
      {
        this.CellText = value;
      }
    }
    public string CellText
    {
      get
      {
        return _cellSegement.TextData;
      }
      set
      {
        _cellSegement.TextData = value;
      }
    }
    public Color? TextColor
    {
      get
      {
        return _cellSegement.FontColor;
      }
      set
      {
        _cellSegement.FontColor = value;
      }
    }
    public bool IsItalic
    {
      get
      {
        return _cellSegement.IsItalic;
      }
      set
      {
        _cellSegement.IsItalic = value;
      }
    }
    public bool IsBold
    {
      get
      {
        return _cellSegement.IsBold;
      }
      set
      {
        _cellSegement.IsBold = value;
      }
    }

    /// <summary>
    /// True exactly when no blocks are right-aligned. Setting false sets the count to 1, which
    /// marks the single block as right-aligned.
    /// </summary>
    public bool LeftAlign
    {
      get
      {
        return  this.RightAlignBlockCount == 0;
      }
      set
      {
        if (value) 
        {
          this.RightAlignBlockCount = 0;
         }
         else
         {
          this.RightAlignBlockCount = 1;
         }
      }
    }

    public object ClickParameter
    {
      get
      {
        return _cellSegement.CommandParameter;
      }
      set
      {
        _cellSegement.CommandParameter = value;
      }
    }

    public override int BlockCount
    {
      get
      {
        return 1;
      }
    }
    /// <summary>
    /// The blockIndex argument is not checked: every index returns the same segment, which matches
    /// the BlockCount of 1.
    /// </summary>
    public override ICellPresenterSegment GetBlock(int blockIndex)
    {
       return this._cellSegement;
    }
    protected override void ResetState()
    {
      this._cellSegement.ResetState(CellSegmentType.Text);
      base.ResetState();
    }
  }
}
