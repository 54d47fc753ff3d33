/*
 * A processor that also reports its current output position.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface
{
  public interface IHTMLFormater : IHTMLProcessor
  {
    int OutputPosition { get; }
  }
}
