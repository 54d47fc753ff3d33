/*
 * Marks text cells that hold more than one line. Apply acts only on a CellPresenterCellText; when
 * that cell's text contains a line break, Apply replaces its TextColor with the color fixed at
 * construction.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using System;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Effects
{
    public class MultiLineEffectCell : ICellPresentEffect
    {
        readonly Color _textColor;
        public MultiLineEffectCell(Color textColor)
        {
            _textColor = textColor;
        }

        public Color TextColor => _textColor;

        public void Apply(ICellPresenter cellPresenter)
        {
            if(cellPresenter is CellPresenterCellText cellText)
            {
                string text = CellHelper.EmptyIfNull(cellText.Text);

                if (String.IsNullOrEmpty(text))
                    return;
                
                // A line feed or a carriage return is enough on its own, so both "a\nb" and
                // "a\r\nb" get the color; presenters of any other type pass through unchanged.
                if (text.IndexOfAny(new char[] { '\n', '\r' }) != -1)
                    cellText.TextColor = _textColor;
                    
            }
        }
    }
}
