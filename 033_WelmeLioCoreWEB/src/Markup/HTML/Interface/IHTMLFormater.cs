
/*
 * Declares an HTML processor that also reports a read-only output position.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Interface
{
    public interface IHTMLFormater : IHTMLProcessor
    {
        int OutputPosition { get; }
    }
}
