namespace WelmeLio.Core.Data.Direct.Interfaces
{
  /// <summary>
  /// A loaded lookup list, whatever the type of its codes.
  /// </summary>
  public interface ILookupItemCollection
  {
  }
}
