/*
 * Internal contract exposing an object's fact store as metadata.
 */
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    internal interface IFactStore
    {
        FactStore MetaData { get; }
    }
}
