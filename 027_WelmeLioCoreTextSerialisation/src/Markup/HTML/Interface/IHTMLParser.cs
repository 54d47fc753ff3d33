/*
 * State a parser exposes to processors: the element count, the tag stack and the attached
 * metadata.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface
{
  public interface IHTMLParser
  {

    int ElementCount { get; }

    IElementStack TagStack { get; }

    FactStore MetaData { get; }
  }
}
