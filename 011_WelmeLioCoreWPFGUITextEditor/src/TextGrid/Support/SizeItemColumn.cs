/*
 * Holds one column's display index, left position and width. An unset width (-1) follows the
 * owning series' DefaultSize, and any assigned width is clamped to MinSize..MaxSize.
 */
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;

public class SizeItemColumn(SeriesSizesColumn seriesSizes)
{
    private readonly SeriesSizesColumn _seriesSizes = seriesSizes;
    public int ModelIndex;
    public double Position;

    private double _colWidth = -1;

    public double Size
    {
        get => _colWidth == -1 ? _seriesSizes.DefaultSize : _colWidth;

        set => _colWidth = _CheckSize(value);
    }

    public double EndPosition => Position + Size;

    public bool SizeSet => _colWidth != -1;

    private double _CheckSize(double sizeCheck)
    {
        if (sizeCheck > _seriesSizes.MaxSize)
        {
            sizeCheck = _seriesSizes.MaxSize;
        }
        if (sizeCheck < _seriesSizes.MinSize)
        {
            sizeCheck = _seriesSizes.MinSize;
        }
        return sizeCheck;
    }
}
