/*
 * Marks column headers whose caption spans more than one line. Apply acts only on a
 * CellPresenterColumnHeader; when that header's text contains a line break, Apply replaces its
 * TextColor with the color fixed at construction.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using System;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Effects
{
    public class MultiLineEffectColumn: ICellPresentEffect
    {
        readonly Color _textColor;
        public MultiLineEffectColumn(Color textColor)
        {
            _textColor = textColor;
        }

        public Color TextColor => _textColor;

        public void Apply(ICellPresenter cellPresenter)
        {
            if(cellPresenter is CellPresenterColumnHeader columnHeader)
            {
                string text = CellHelper.EmptyIfNull(columnHeader.Text);

                if (string.IsNullOrEmpty(text))
                    return;
                
                // A line feed or a carriage return is enough on its own, so a header such as
                // "Name\nFirst" is recolored; any other presenter type is left untouched.
                if (text.IndexOfAny(new char[] { '\n', '\r' }) != -1)
                    columnHeader.TextColor = _textColor;
                    
            }
        }
    }
}
