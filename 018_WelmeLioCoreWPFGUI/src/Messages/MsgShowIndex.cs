// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to call notify a named list index
    public class MsgShowIndex
    {
        private readonly string _strName;
        private readonly int _intIndex;

        public MsgShowIndex(string strName, int intIndex)
        {
            _strName = strName;
            _intIndex = intIndex;
        }

        public string Name => _strName;
        public int Index => _intIndex;
    }
}
