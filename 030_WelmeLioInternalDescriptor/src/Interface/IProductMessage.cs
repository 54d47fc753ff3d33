/*
 * The five read-only values that each general message supplies, copied one for one into
 * MessageDisplay.
 */
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Interface
{
    public interface IProductMessage
    {
        string Code { get; }
        string Title { get; }
        string Message { get; }
        string LinkURL { get; }
        ImageSource Icon { get; }
    }
}
