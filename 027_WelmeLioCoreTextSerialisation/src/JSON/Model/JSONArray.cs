/*
 * Dynamic JSON array node whose raw value in JSONNode is a List of child nodes. It enumerates the
 * children as objects and answers dynamic indexing such as arr[2] from that list. The internal
 * List property hands the same list to JSONObject.
 */
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace WelmeLio.Core.Text.Serialisation.JSON.Model
{

  public class JSONArray : JSONNode, IEnumerable<object>
  {
    #region Constructor

    public JSONArray()
    {
      _Value = new List<JSONNode>();
    }

    #endregion
    #region Properties

    List<JSONNode> Value
    {
      get { return _Value as List<JSONNode>; }
    }

    // ------------------------------------------------------------------------
    internal List<JSONNode> List
    {
      get { return _Value as List<JSONNode>; }
    }

    // ------------------------------------------------------------------------
    public int Count
    {
      get { return Value.Count; }
    }

    #endregion
    #region IEnumerable

    public IEnumerator<object> GetEnumerator()
    {
      return Value.GetEnumerator();
    }

    // ------------------------------------------------------------------------
    IEnumerator IEnumerable.GetEnumerator()
    {
      return Value.GetEnumerator();
    }

    #endregion
    #region DynamicObject

    public override bool TryGetIndex(GetIndexBinder   binder,
                                     object[]         indexes,
                                     out object       result)
    {
      // Only the first index is used, and it must be a boxed int; other types fail the cast, and
      // out-of-range indexes throw from the list.
      int intIndex = (int)indexes[0];

      result = Value[intIndex];
      return true;
    }

    #endregion
  }
}
