/*
 * Gives an object an unsigned 64-bit identifier.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  public interface IIdentifiable
  {
    UInt64 ID { get; }
  }
}
