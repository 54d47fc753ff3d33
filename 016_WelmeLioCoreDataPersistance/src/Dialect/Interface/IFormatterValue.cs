/*
 * Renders values as SQL literal text and adapts query strings for parameters.
 */
namespace WelmeLio.Core.Data.Dialect.Interface
{
  public interface IFormatterValue
  {
    string ToValue(object sourceValue);

    string ToQueryParameter(string strQuery, bool bOpenBreaks);
  }
}
