/*
 * Lets a wrapper type expose the HTMLElement it holds.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface
{
  public interface IElementWrapper
  {
    HTMLElement Element { get; }
  }
}
