namespace DataTools.WPFGUI.WindowView.Main.Interface
{
  /// <summary>
  /// A centre panel editing an operation; its sub-panels refer back to it.
  /// </summary>
  public interface IPanelEdit
  {
  }
}
