namespace DataTools.WPFGUI.WindowView.Main.Interface
{
  /// <summary>
  /// A panel shown in the centre of the main window.
  /// </summary>
  public interface IPanelCenter
  {
  }
}
