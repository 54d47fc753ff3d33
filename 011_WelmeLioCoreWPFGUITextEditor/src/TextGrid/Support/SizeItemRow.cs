/*
 * Holds one laid-out row's height and top, tagged with its model index and its frozen or
 * scrollable index.
 */
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
public class SizeItemRow()
{
    public int ModelIndex;
    public int FrozenIndex = -1;
    public int MutableIndex = -1;
    public double Size;
    public double Position;

    public double EndPosition => Position + Size;
}
