namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
  /// <summary>
  /// Marks a view model that can be the element a drop lands on.
  /// </summary>
  public interface IDropableElement
  {
  }
}
