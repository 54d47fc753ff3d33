/*
 * Holds one immutable pair of a code of type T and its display name; only code in this assembly
 * can create one, through the internal constructor.
 */
namespace WelmeLio.Core.Data.Direct.LookupList;

public class LookupItem<T>
{
    internal LookupItem(T tCode, string strName)
    {
        _tCode = tCode;
        _strName = strName;
    }

    #region Public Properties

    public T Code
    {
        get { return _tCode; }
    }

    public string Name
    {
        get { return _strName; }
    }
    #endregion Public Properties

    #region Members

    readonly T _tCode;
    readonly string _strName;

    #endregion Members
}
