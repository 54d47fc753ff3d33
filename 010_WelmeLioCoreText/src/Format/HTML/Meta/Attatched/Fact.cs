/*
 * Fact<T> is a typed key for per-element values: it holds only an ID, a name and a default value,
 * and every read or write is forwarded to the FactStore it points at, keyed by the element and
 * this fact.
 */
using System;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;

namespace WelmeLio.Core.Text.Format.HTML.Meta.Attatched
{
  public class Fact<T> : IFact
  {
    #region Fields

    /// <summary>
    /// Settable through the FactStore property, so each indexer or method call uses whichever store
    /// is assigned at that moment.
    /// </summary>
    private FactStore _factStore;

    private readonly uint _uintID;

    private readonly string _strName;

    private readonly T _tDefault;

    #endregion Fields

    #region Constructors

    internal Fact( FactStore factStore, uint uintId, string strName )
    {
      _factStore = factStore;

      _uintID = uintId;

      _strName = strName;

      // With no default given, T's own default is used, for example 0 for int and null for
      // reference types.
      _tDefault = default( T );
    }

    internal Fact( FactStore factStore, uint uintId, string strName, T tDefault )
    {
      _factStore = factStore;

      _uintID = uintId;

      _strName = strName;

      _tDefault = tDefault;
    }

    #endregion Constructors

    #region Properties

    public FactStore FactStore { get => _factStore; set => _factStore = value; }

    public uint ID => _uintID;

    public string Name => _strName;

    public Type TypeData => typeof( T );

    public T Default => _tDefault;

    object IFact.Default => _tDefault;

    #endregion Properties

    #region Index

    public T this[ IIdentifiable idObject ]
    {
      get
      {
        return _factStore.GetValue<T>( idObject, this );
      }
      set
      {
        _factStore.SetValue<T>( idObject, this, value );
      }
    }

    #endregion Index

    #region Methods

    public TRet GetValue<TRet>( IIdentifiable idObject )
    {
      object value = _factStore.GetValue<T>( idObject, this );
      // The type test runs on the boxed value, so a Fact<int> read with TRet of long yields 0,
      // because a boxed int is not a long.
      if( value is TRet )
      {
        return (TRet)value;
      }

      return default( TRet );
    }

    public void SetValue<TVal>( IIdentifiable idObject, TVal value )
    {
      // The value is passed on as object, and nothing here checks that TVal matches T.
      _factStore.SetValue( idObject, (IFact)this, (object)value );
    }

    #endregion Methods
  }
}
