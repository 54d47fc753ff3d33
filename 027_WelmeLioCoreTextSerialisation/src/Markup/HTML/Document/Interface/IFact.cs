/*
 * Describes a named fact with an ID, a value type, a default value and a FactStore that can be
 * reassigned.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  public interface IFact
  {
    FactStore FactStore { get; set; }

    uint ID { get; }

    string Name { get; }

    Type TypeData { get; }

    object Default { get; }
  }
}
