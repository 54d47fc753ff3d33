/*
 * Contract for an element exposing a single parameterless UpdateFocus call.
 */
namespace WelmeLio.Core.WPFGUI.Extensions.Interface
{
    public interface IFocusableElement { void UpdateFocus(); }
}
