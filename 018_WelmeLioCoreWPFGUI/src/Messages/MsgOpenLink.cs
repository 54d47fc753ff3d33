// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Opens a link in a browser
    public class MsgOpenLink : WelmeLio.Core.Architecture.Interface.IParameter
    {
        private readonly string _strLinkURL;

        public MsgOpenLink(string strLinkURL)
        {
            _strLinkURL = strLinkURL;
        }

        public string LinkURL => _strLinkURL;
    }
}
