/*
 * Extends the HTML processor callbacks with a read-only integer output position.
 */
namespace WelmeLio.Core.Text.Format.HTML.Interface;

public interface IHTMLFormatter : IHTMLProcessor
{
    int OutputPosition
    {
        get;
    }
}
