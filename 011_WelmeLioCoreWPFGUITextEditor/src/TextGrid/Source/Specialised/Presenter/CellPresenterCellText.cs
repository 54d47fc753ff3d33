/*
 * Presents a data cell as one text segment; text, color, italic and bold are forwarded straight to
 * that segment. Alignment has no field of its own: LeftAlign reads and writes
 * RightAlignBlockCount, so any value placed there also decides LeftAlign.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    public class CellPresenterCellText : CellPresenterBase
    {
        #region Support Objects
        private readonly CellPresenterSegment _cellSegement = new CellPresenterSegment();
        #endregion
        #region Constructors
        public CellPresenterCellText()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Text is an alias for CellText; both read and write the same segment data.
        /// </summary>
        public string Text { get => CellText; set => CellText = value; }
        public string CellText { get => _cellSegement.TextData; set => _cellSegement.TextData = value; }
        public Color? TextColor { get => _cellSegement.FontColor; set => _cellSegement.FontColor = value; }
        public bool IsItalic { get => _cellSegement.IsItalic; set => _cellSegement.IsItalic = value; }
        public bool IsBold { get => _cellSegement.IsBold; set => _cellSegement.IsBold = value; }
        public bool LeftAlign 
        { 
            get => RightAlignBlockCount == 0; 
            set
            {
                if (value == true)
                    RightAlignBlockCount = 0;
                else
                    RightAlignBlockCount = 1;
            }
        }
        public object ClickParameter { get => _cellSegement.CommandParameter; set => _cellSegement.CommandParameter = value; }
        #endregion

        #region CellPresenterBase
        public override int BlockCount => 1;
        /// <summary>
        /// blockIndex is ignored; every index returns the one text segment, matching a BlockCount
        /// of 1.
        /// </summary>
        public override ICellPresenterSegment GetBlock(int blockIndex)
        {
            return _cellSegement;
        }
        /// <summary>
        /// Only the segment is reset here; RightAlignBlockCount, and with it LeftAlign, is not
        /// touched by this override.
        /// </summary>
        protected override void ResetState()
        {
            _cellSegement.ResetState(CellSegmentType.Text);
            base.ResetState();
        }
        #endregion
    }
}
