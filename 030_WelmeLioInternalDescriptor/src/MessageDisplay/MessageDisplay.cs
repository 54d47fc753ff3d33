/*
 * A plain settable holder that FetchMessages fills from either a product description or a general
 * message.
 */
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.MessageDisplay
{
    public class MessageDisplay
    {
        public string Code { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string LinkURL { get; set; }
        public ImageSource Icon { get; set; }
    }
}
