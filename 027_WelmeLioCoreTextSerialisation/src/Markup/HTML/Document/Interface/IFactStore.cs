/*
 * Exposes a FactStore of metadata; having no access modifier, the interface is internal to its
 * assembly.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  interface IFactStore
  {
    FactStore MetaData { get; }
  }
}
