namespace DataTools.WPFGUI.WindowView.Main.Interface
{
  /// <summary>
  /// A panel shown beside the centre panel for the chosen operation.
  /// </summary>
  public interface IPanelOperation
  {
  }
}
