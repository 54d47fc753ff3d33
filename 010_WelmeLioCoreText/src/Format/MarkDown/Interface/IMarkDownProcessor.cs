/*
 * Receives begin and end notifications and MarkDownElement values, each alongside the
 * IMarkDownParser reporting them.
 */
using WelmeLio.Core.Text.Format.MarkDown.Elements;

namespace WelmeLio.Core.Text.Format.MarkDown.Interface;

public interface IMarkDownProcessor
{
    void OnBegin(IMarkDownParser parser);
    void OnEnd(IMarkDownParser parser);

    void OnElement(IMarkDownParser parser, MarkDownElement element);
}
