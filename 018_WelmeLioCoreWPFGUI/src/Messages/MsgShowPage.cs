// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to call a named list page
    public class MsgShowPage
    {
        private readonly string _strName;

        public MsgShowPage(string strName)
        {
            _strName = strName;
        }

        public string Name => _strName;
    }
}
