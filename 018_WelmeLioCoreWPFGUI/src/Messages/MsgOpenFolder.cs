// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Opens a folder in explorer
    public class MsgOpenFolder
    {
        private readonly string _strDirectoryPath;

        public MsgOpenFolder(string strDirectoryPath)
        {
            _strDirectoryPath = strDirectoryPath;
        }

        public string DirectoryPath => _strDirectoryPath;
    }
}
