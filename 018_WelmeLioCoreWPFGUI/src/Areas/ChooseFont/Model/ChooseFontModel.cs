/*
 * Wrap each font attribute value in an ItemSelect entry, so the dialog's lists can show and select
 * families, sizes, styles and weights. Each constructor only passes its value to the base.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseFont.Model
{
    public class ItemFontFamily : ItemSelect<FontFamily>
    {
        public ItemFontFamily(FontFamily fontFamily) : base(fontFamily)
        {
        }
    }
    public class ItemFontSize : ItemSelect<double>
    {
        public ItemFontSize(double size) : base(size)
        {
        }
    }
    public class ItemFontStyle : ItemSelect<FontStyle>
    {
        public ItemFontStyle(FontStyle fontStyle) : base(fontStyle)
        {
        }
    }

    public class ItemFontWeight : ItemSelect<FontWeight>
    {
        public ItemFontWeight(FontWeight fontWeight) : base(fontWeight)
        {
        }
    }
}
