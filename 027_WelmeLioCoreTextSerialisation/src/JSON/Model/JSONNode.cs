/*
 * Common base for dynamic JSON nodes: it stores the raw value that each subclass sets in its
 * constructor, and offers type tests and casts to JSONObject and JSONArray.
 */
using System.Dynamic;

namespace WelmeLio.Core.Text.Serialisation.JSON.Model
{
  public abstract class JSONNode : DynamicObject
  {
    #region Fields

    private object _objValue;

    #endregion
    #region Constructor

    protected JSONNode()
    {
    }

    #endregion
    #region Properties

    /// <summary>
    /// Set/Get for the raw value of the node.
    /// </summary>
    protected object _Value
    {
      get { return _objValue; }
      set { _objValue = value;  }
    }

    // ------------------------------------------------------------------------
    public bool IsObject
    {
      get { return this is JSONObject; }
    }

    // ------------------------------------------------------------------------
    public bool IsArray
    {
      get { return this is JSONArray; }
    }

    // ------------------------------------------------------------------------
    public JSONObject AsObject
    {
      // AsObject and AsArray return null when the node is the other kind, so check IsObject or
      // IsArray first.
      get { return this as JSONObject; }
    }

    // ------------------------------------------------------------------------
    public JSONArray AsArray
    {
      get { return this as JSONArray; }
    }

    #endregion
  }
}
