/*
 * Presents a cell holding at most one image segment. Setting IconImage or LeftAlign recomputes
 * RightAlignBlockCount. BlockCount and GetBlock expose the segment only while it has an image
 * source, so an empty cell reports zero blocks. ResetState sets the segment back to the image type
 * and alignment back to left.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    public class CellPresenterCellImage : CellPresenterBase
    {
        #region Support Objects
        private readonly CellPresenterSegment _iconSegement = new CellPresenterSegment();
        #endregion
        #region Constructors
        public CellPresenterCellImage()
        {
        }
        #endregion

        #region Fields
        private bool _leftAlign = true;
        #endregion
        #region Properties
        /// <summary>
        /// The setter recomputes alignment only when the value actually changes.
        /// </summary>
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
        public object IconImage
        {
            get => _iconSegement.ImageSource;
            // Setting the image also fixes its size: 16 by 16 with an image source, 0 by 0
            // without. Set ImageWidth or ImageHeight afterwards, because a later IconImage
            // assignment overwrites them.
            set
            {
                _iconSegement.ImageSource = value;
                if (_iconSegement.HaveImageSource() == false)
                {
                    _iconSegement.ImageWidth = 0;
                    _iconSegement.ImageHeight = 0;
                }
                else
                {
                    _iconSegement.ImageWidth = 16;
                    _iconSegement.ImageHeight = 16;
                }
                UpdateBlockAlign();
            }
        }
        public float ImageWidth
        {
            get => _iconSegement.ImageWidth;
            set => _iconSegement.ImageWidth = value;
        }
        public float ImageHeight
        {
            get => _iconSegement.ImageHeight;
            set => _iconSegement.ImageHeight = value;
        }
        public object ClickParameter
        {
            get => _iconSegement.CommandParameter;
            set => _iconSegement.CommandParameter = value;
        }
        #endregion

        #region CellPresenterBase
        public override int BlockCount => _iconSegement.HaveImageSource() ? 1 : 0;
        /// <summary>
        /// blockIndex is ignored. The result is the single icon segment, or null when no image is
        /// set, matching a BlockCount of zero.
        /// </summary>
        public override ICellPresenterSegment GetBlock(int blockIndex)
        {
            if (_iconSegement.HaveImageSource() == false)
                return null;

            return _iconSegement;
        }
        /// <summary>
        /// _leftAlign is reset directly rather than through LeftAlign, so RightAlignBlockCount is
        /// not recomputed here.
        /// </summary>
        protected override void ResetState()
        {
            _iconSegement.ResetState(CellSegmentType.Image);
            _leftAlign = true;
            base.ResetState();
        }
        #endregion
        #region Conveniance
        /// <summary>
        /// Gives 1 only for an image with right alignment; no image or left alignment gives 0.
        /// </summary>
        private void UpdateBlockAlign()
        {
            if (_iconSegement.HaveImageSource() == false)
            {
                RightAlignBlockCount = 0;
                return;
            }

            if (_leftAlign)
            {
                RightAlignBlockCount = 0;
                return;
            }

            RightAlignBlockCount = 1;
        }
        #endregion
    }
}
