/*
 * Supplies the fixed text, link and icon of one general message. FetchMessages turns message
 * objects like this into MessageDisplay entries unless its code matches messageCodeExclude.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Message
{
    public class MessageFeedback : IProductMessage
    {
        public string Code => "MSG-FEEDBACK";
        public string Title => "We Value your Feedback";
        public string Message => "Our products are strongly influenced by our customers. Please tell us what you need!";
        /// <summary>
        /// This is a token expression rather than a finished URL, and it becomes a link when
        /// FetchMessages passes it through ResolveStringTokens.
        /// </summary>
        public string LinkURL => "<%MakeSiteLink('Contact')%>";
        public ImageSource Icon => ResourceHelper.LoadImage("MSG_FEEDBACK");
    }
}
