namespace WelmeLio.Core.Data.Direct.Interfaces
{
  /// <summary>
  /// A source a named lookup list is loaded from.
  /// </summary>
  public interface IDataListSource
  {
  }
}
