/*
 * Contract for objects carrying an unsigned 64-bit identifier.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    public interface IIdentifiable
    {
        ulong ID { get; }
    }
}
