/*
 * Presents a column header as a name text segment plus an optional sort image. Whether an image is
 * set and the LeftAlign flag together decide BlockCount, the order GetBlock returns the segments
 * in, and RightAlignBlockCount. For that reason both SortImage and LeftAlign recompute alignment.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    public class CellPresenterColumnHeader : CellPresenterBase
    {
        #region Support Objects
        private readonly CellPresenterSegment _nameSegement = new CellPresenterSegment();
        private readonly CellPresenterSegment _sortSegement = new CellPresenterSegment();
        #endregion
        #region Constructors
        public CellPresenterColumnHeader()
        {
        }
        #endregion

        #region Fields
        private bool _leftAlign = true;
        #endregion
        #region Properties
        public string Text { get => ColumnName; set => ColumnName = value; }
        public string ColumnName { get => _nameSegement.TextData; set => _nameSegement.TextData = value; }
        public Color? TextColor { get => _nameSegement.FontColor; set => _nameSegement.FontColor = value; }
        public bool IsItalic { get => _nameSegement.IsItalic; set => _nameSegement.IsItalic = value; }
        public bool IsBold { get => _nameSegement.IsBold; set => _nameSegement.IsBold = value; }
        public bool LeftAlign
        {
            get => _leftAlign;
            set
            {
                if (_leftAlign != value)
                {
                    _leftAlign = value;
                    UpdateBlockAlign();
                }
            }
        }
        /// <summary>
        /// Setting a sort image gives it a 16 by 16 size, or 0 by 0 when cleared, then recomputes
        /// alignment.
        /// </summary>
        public object SortImage
        {
            get => _sortSegement.ImageSource;
            set
            {
                _sortSegement.ImageSource = value;
                if (_sortSegement.HaveImageSource() == false)
                {
                    _sortSegement.ImageWidth = 0;
                    _sortSegement.ImageHeight = 0;
                }
                else
                {
                    _sortSegement.ImageWidth = 16;
                    _sortSegement.ImageHeight = 16;
                }
                UpdateBlockAlign();
            }
        }
        #endregion

        #region CellPresenterBase
        public override int BlockCount => _sortSegement.HaveImageSource() == false ? 1 : 2;
        /// <summary>
        /// Without a sort image, every index returns the name. With one and left alignment, index 0
        /// is the name and 1 the sort image. With right alignment the order flips: index 0 is the
        /// sort image and any other index the name. Out-of-range indexes return the name.
        /// </summary>
        public override ICellPresenterSegment GetBlock(int blockIndex)
        {
            if (_sortSegement.HaveImageSource() == false)
                return _nameSegement;

            if(_leftAlign == true)
            {
                switch(blockIndex)
                {
                    case 0:
                        return _nameSegement;
                    case 1:
                        return _sortSegement;
                }
                return _nameSegement;
            }
            else
            {
                if (blockIndex != 0)
                    return _nameSegement;
            }
            return _sortSegement;
        }
        /// <summary>
        /// _leftAlign is reset directly, so RightAlignBlockCount is not recomputed here.
        /// </summary>
        protected override void ResetState()
        {
            _nameSegement.ResetState(CellSegmentType.Text);
            _sortSegement.ResetState(CellSegmentType.Image);
            _leftAlign = true;
            base.ResetState();
        }
        #endregion
        #region Conveniance
        /// <summary>
        /// With a sort image the count is 1 whatever LeftAlign says. Without one it is 0 for left
        /// alignment and 1 for right.
        /// </summary>
        private void UpdateBlockAlign()
        {
            if (_sortSegement.HaveImageSource() == false)
            {
                if (_leftAlign)
                    RightAlignBlockCount = 0;
                else
                    RightAlignBlockCount = 1;
            }
            else
                RightAlignBlockCount = 1;
        }
        #endregion
    }
}
