/*
 * Builds the content of one grid cell as an ordered list of segments, each either text or an
 * image, on top of the position, color and tooltip state kept by CellPresenterBase. AddTextBlock
 * and AddImageBlock append segments in call order, and SetBlocks replaces the whole list.
 * BlockCount and GetBlock expose the list by index.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source;
using System.Collections.Generic;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter
{
    public class CellPresenter : CellPresenterBase
    {
        readonly List<CellPresenterSegment> _blocks;

        #region ctor 

        internal CellPresenter()
        {
            _blocks = new List<CellPresenterSegment>();
        }

        public List<CellPresenterSegment> Blocks => _blocks;

        public override int BlockCount => _blocks.Count;

        public override ICellPresenterSegment GetBlock(int blockIndex) => _blocks[blockIndex];
        #endregion

        #region setter 

        /// <summary>
        /// Write-only: clears the current segments before adding the new ones, so assigning an
        /// empty sequence leaves the cell with no segments.
        /// </summary>
        public IEnumerable<CellPresenterSegment> SetBlocks
        {
            set
            {
                _blocks.Clear();
                _blocks.AddRange(value);
            }
        }

        /// <summary>
        /// The new segment is returned so the caller can go on to set its tooltip, hover behaviour
        /// or command parameter; the size defaults to 16 by 16.
        /// </summary>
        public CellPresenterSegment AddImageBlock(string image, int width = 16, int height = 16)
        {
            var imageBlock =
                new CellPresenterSegment
                {
                    BlockType = CellSegmentType.Image,
                    ImageWidth = width,
                    ImageHeight = height,
                    ImageSource = image
                };

            _blocks.Add(imageBlock);

            return imageBlock;
        }

        /// <summary>
        /// A null value gives a text segment with null TextData; any other object is stored as its
        /// ToString result.
        /// </summary>
        public CellPresenterSegment AddTextBlock(object text)
        {
            var textBlock =
                new CellPresenterSegment
                {
                    BlockType = CellSegmentType.Text,
                    TextData = text?.ToString()
                };
            _blocks.Add(textBlock);

            return textBlock;
        }
        #endregion
    }
}
