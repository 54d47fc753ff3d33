/*
 * Presents the grid's corner header as at most one icon segment. BlockCount and GetBlock expose
 * the icon only while it has an image source. Setting IconImage or LeftAlign recomputes
 * RightAlignBlockCount, and ResetState returns the segment to the image type and alignment to
 * left.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    public class CellPresenterGridHeader : CellPresenterBase
    {
        #region Support Objects
        private readonly CellPresenterSegment _iconSegement = new CellPresenterSegment();
        #endregion
        #region Constructors
        public CellPresenterGridHeader()
        {
        }
        #endregion
        #region Fields
        private bool _leftAlign = true;
        #endregion
        #region Properties
        /// <summary>
        /// Recomputes alignment only when the value changes.
        /// </summary>
        public bool LeftAlign 
        { 
            get => _leftAlign;
            set 
            {
                if(_leftAlign != value)
                {
                    _leftAlign = value;
                    UpdateBlockAlign();
                }
            }
        }
        public object IconImage
        {
            get => _iconSegement.ImageSource;
            // An image source gives a fixed 10 by 10 size and none gives 0 by 0. Alignment is
            // recomputed on every assignment, even of the same value.
            set
            {
                _iconSegement.ImageSource = value;
                if(_iconSegement.HaveImageSource() == false)
                {
                    _iconSegement.ImageWidth = 0;
                    _iconSegement.ImageHeight = 0;
                }
                else
                {
                    _iconSegement.ImageWidth = 10;
                    _iconSegement.ImageHeight = 10;
                }
                UpdateBlockAlign();
            }
        }
        #endregion
        #region CellPresenterBase
        public override int BlockCount => _iconSegement.HaveImageSource() ? 1 : 0;
        /// <summary>
        /// Ignores blockIndex and returns null when no image is set, in line with a BlockCount of
        /// zero.
        /// </summary>
        public override ICellPresenterSegment GetBlock(int blockIndex)
        {
            if (_iconSegement.HaveImageSource() == false)
                return null;

            return _iconSegement;
        }
        protected override void ResetState()
        {
            _iconSegement.ResetState(CellSegmentType.Image);
            _leftAlign = true;
            base.ResetState();
        }
        #endregion
        #region Conveniance
        /// <summary>
        /// Yields 1 only for an image with right alignment; otherwise 0.
        /// </summary>
        private void UpdateBlockAlign()
        {
            if (_iconSegement.HaveImageSource() == false)
            {
                RightAlignBlockCount = 0;
                return;
            }
            
            if(_leftAlign)
            {
                RightAlignBlockCount = 0;
                return;
            }

            RightAlignBlockCount = 1;
        }
        #endregion
    }
}
