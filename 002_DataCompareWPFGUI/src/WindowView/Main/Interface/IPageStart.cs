namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    /// <summary>
    /// The start page, shown while no comparison is open.
    /// </summary>
    public interface IPageStart : IPage
    {
    }
}
