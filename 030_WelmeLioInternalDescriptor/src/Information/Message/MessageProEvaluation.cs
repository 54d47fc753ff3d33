/*
 * Supplies the fixed text and icon of a message offering a free 30 day Pro trial; all values are
 * constants except the icon, which ResourceHelper loads.
 */
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;

namespace WelmeLio.Internal.Descriptor.Information.Message
{
    /// <summary>
    /// Describes the properties and configuration data of the Pro Evaluation Message.
    /// </summary>
    public class MessageProEvaluation : IProductMessage
    {
        public string Code
        {
            get { return "MSG-PROEVAL"; }
        }

        public string Title
        {
            // The <%License.ProductName%> token is returned as is; this class does no
            // substitution.
            get { return @"Try the Pro version of <%License.ProductName%>"; }
        }

        public string Message
        {
            get { return @"Free 30 day trial of <%License.ProductName%> Pro version available!"; }
        }

        public string LinkURL
        {
            get { return @"app:ProEval"; }
        }

        public ImageSource Icon
        {
            // Each read loads the image again; nothing is cached here.
            get { return ResourceHelper.LoadImage("MSG_PROEVAL"); }
        }
    }
}
