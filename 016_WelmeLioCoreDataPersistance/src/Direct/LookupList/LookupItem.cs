/*
 * Holds one read-only code and name pair for a lookup list; only code in this assembly can create
 * one, because the constructor is internal.
 */
namespace WelmeLio.Core.Data.Persistance.Direct.LookupList
{
    public class LookupItem<T>
    {
        private T _tCode;
        private string _strName;

        // Methods
        internal LookupItem(T tCode, string strName)
        {
            _tCode = tCode;
            _strName = strName;
        }

        // Properties
        public T Code => _tCode;


        public string Name => _strName;
    }
}
