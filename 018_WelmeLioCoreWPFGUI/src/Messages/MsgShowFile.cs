// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to call a file in the list view
    public class MsgShowFile
    {
        private readonly string _strFileName;

        public MsgShowFile(string strFileName)
        {
            _strFileName = strFileName;
        }

        public string FileName => _strFileName;
    }
}
