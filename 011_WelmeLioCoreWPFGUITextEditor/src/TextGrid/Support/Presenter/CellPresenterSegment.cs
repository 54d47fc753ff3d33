/*
 * Describes one piece of a cell's content: either text with a font color and bold or italic flags,
 * or an image with a source and a size. Each piece also carries a hover behaviour, a command
 * parameter and a tooltip. The constructor and ResetState put every field back to its default for
 * the given type, so one segment can be reused for another block.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using System;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter
{
    public class CellPresenterSegment : ICellPresenterSegment
    {
        CellSegmentType _blockType;
        Color? _fontColor;
        bool _isItalic;
        bool _isBold;
        string _textData;
        object _imageSource;
        float _imageWidth;
        float _imageHeight;
        MouseHoverBehaviours _mouseHoverBehaviour;
        object _commandParameter;
        string _toolTip;

        public CellPresenterSegment()
        {
            ResetState(CellSegmentType.Text);
        }


        public CellSegmentType BlockType
        {
            get => _blockType;
            set => _blockType = value;
        }

        public Color? FontColor
        {
            get=> _fontColor; 
            set=> _fontColor = value;
        }

        public bool IsItalic
        {
            get => _isItalic;
            set => _isItalic = value;
        }

        public bool IsBold
        {
            get => _isBold;
            set => _isBold = value;
        }

        public string TextData
        {
            get => _textData;
            set => _textData = value;
        }

        public object ImageSource
        {
            get => _imageSource;
            set=> _imageSource = value;
        }

        /// <summary>
        /// Shares the field behind ImageSource: reading gives null when the stored source is not a
        /// string, and setting replaces whatever source was stored before.
        /// </summary>
        public string ImageSourceName
        {
            get => _imageSource as string;
            set=> _imageSource = value;
        }

        public float ImageWidth
        {
            get => _imageWidth;
            set
            {
                // Negative sizes are clamped, so setting -5 stores 0; ImageHeight clamps the same
                // way.
                value = Math.Max(0, value);
                _imageWidth = value;
            }
        }

        public float ImageHeight
        {
            get => _imageHeight;
            set
            {
                value = Math.Max(0, value);
                _imageHeight = value;
            }
        }

        public MouseHoverBehaviours MouseHoverBehaviour
        {
            get => _mouseHoverBehaviour;
            set => _mouseHoverBehaviour = value;
        }

        public object CommandParameter
        {
            get => _commandParameter;
            set => _commandParameter = value;
        }

        public string ToolTip
        {
            get => _toolTip;
            set => _toolTip = value;
        }


        /// <summary>
        /// Text, image source and tooltip are cleared and both sizes set to 0 whatever blockType
        /// is, so an image segment needs its source and size set again after a reset.
        /// </summary>
        public void ResetState(CellSegmentType blockType)
        {
            _blockType = blockType;
            _fontColor = null;
            _isItalic = false;
            _isBold = false;
            _textData = null;
            _imageSource = null;
            _imageWidth = 0;
            _imageHeight = 0;
            _mouseHoverBehaviour = MouseHoverBehaviours.ShowAllWhenMouseOut;
            _commandParameter = null;
            _toolTip = null;
        }

        /// <summary>
        /// A string source counts only when it is non-empty, so "" gives false, while any other
        /// non-null object gives true.
        /// </summary>
        public bool HaveImageSource()
        {
            if (_imageSource is string imageSource)
                return !string.IsNullOrEmpty(imageSource);

            return _imageSource != null;
        }

    }
}
