using WelmeLio.Core.Text.Format.HTML.Elements;

namespace WelmeLio.Core.Text.Format.HTML.Interface;
/// <summary>
/// Exposes the HTMLElement an object wraps, so callers reach it without knowing the wrapper type.
/// </summary>
public interface IElementWrapper
{
    HTMLElement Element
    {
        get;
    }
}
