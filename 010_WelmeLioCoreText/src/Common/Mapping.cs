/*
 * Holds one column mapping: a source column built from a name and ordinal, an optional destination
 * column assigned later, a required flag and an integer default. Everything except Destination is
 * fixed once the object is constructed.
 */
namespace WelmeLio.Core.Text.Common
{
	public class Mapping
	{
    /// <summary>
    /// Name-and-ordinal pair; both values are set by the constructor and only exposed through
    /// getters.
    /// </summary>
    public class Column
    {
      private string m_strName;
      private int    m_nOrdinal;

      public Column(string strName, int nOrdinal)
      {
        m_strName = strName;
        m_nOrdinal = nOrdinal;
      }

      public string Name {get{return m_strName;}}
      public int Ordinal {get{return m_nOrdinal;}}
    }

    private Column _colSource;
    private Column _colDest;
    private bool   _bRequired;
    private int    _nDefault;

    #region Constructors
    public Mapping(string strName, int nOrdinal)
    {
      _colSource = new Column(strName, nOrdinal);

      _bRequired = false;
      // -1 is the default whenever the caller passes none, in both shorter constructors.
      _nDefault  = -1;
    }
    public Mapping(string strName, int nOrdinal, bool bRequired)
    {
      _colSource = new Column(strName, nOrdinal);

      _bRequired = bRequired;
      _nDefault  = -1;
    }
    public Mapping(string strName, int nOrdinal, bool bRequired, int nDefault)
    {
      _colSource = new Column(strName, nOrdinal);

      _bRequired = bRequired;
      _nDefault  = nDefault;
    }
    #endregion
    #region Properties
    public Column Source
    {
      get
      {
        return _colSource;
      }
    }
    /// <summary>
    /// Destination stays null until a caller assigns it, since no constructor sets it.
    /// </summary>
    public Column Destination
    {
      get
      {
        return _colDest;
      }
      set
      {
        _colDest = value;
      }
    }

    public bool Required
    {
      get
      {
        return _bRequired;
      }
    }
    public int Default
    {
      get
      {
        return _nDefault;
      }
    }
    #endregion
  }
}
