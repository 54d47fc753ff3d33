/*
 * Presents a row header as one text segment; text, color, italic and bold pass straight to it.
 * Text and RowName are the same value.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    public class CellPresenterRowHeader : CellPresenterBase
    {
        #region Support Objects
        private readonly CellPresenterSegment _cellSegement = new CellPresenterSegment();
        #endregion
        #region Constructors
        public CellPresenterRowHeader()
        {
        }
        #endregion

        #region Properties
        public string Text { get => RowName; set => RowName = value; }
        public string RowName { get => _cellSegement.TextData; set => _cellSegement.TextData = value; }
        public Color? TextColor { get => _cellSegement.FontColor; set => _cellSegement.FontColor = value; }
        public bool IsItalic { get => _cellSegement.IsItalic; set => _cellSegement.IsItalic = value; }
        public bool IsBold { get => _cellSegement.IsBold; set => _cellSegement.IsBold = value; }
        #endregion

        #region CellPresenterBase
        public override int BlockCount => 1;
        /// <summary>
        /// blockIndex is ignored; the single segment is always returned.
        /// </summary>
        public override ICellPresenterSegment GetBlock(int blockIndex)
        {
            return _cellSegement;
        }
        /// <summary>
        /// The default label is Row plus one, read before base.ResetState runs, so row 0 shows "1".
        /// RightAlignBlockCount is set to 1 after the base call, so that value is in force when the
        /// reset returns.
        /// </summary>
        protected override void ResetState()
        {
            _cellSegement.ResetState(CellSegmentType.Text);
            _cellSegement.TextData = (Row + 1).ToString();
            base.ResetState();
            RightAlignBlockCount = 1;
        }
        #endregion
    }
}
