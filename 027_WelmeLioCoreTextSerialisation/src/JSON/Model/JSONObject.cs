/*
 * Dynamic JSON object whose raw value is a dictionary from member name to value, looked up by the
 * name of the dynamic member being accessed.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace WelmeLio.Core.Text.Serialisation.JSON.Model
{
  public class JSONObject : JSONNode
  {
    #region Constructor

    public JSONObject()
    {
      _Value = new Dictionary<string, object>();
    }

    #endregion
    #region Properties

    Dictionary<string,object> Value
    {
      get { return _Value as Dictionary<string, object>; }
    }

    #endregion
    #region DynamicObject

    public override bool TryGetMember(GetMemberBinder   binder,
                                      out object        result)
    {
      object objGet;
      // The lookup uses the dictionary's default case-sensitive comparer; a missing name returns
      // false, and array members are handed out as their underlying List.
      if (!Value.TryGetValue(binder.Name, out objGet))
      {
        result = null;
        return false;
      }

      if (objGet is JSONArray)
        result = ((JSONArray)objGet).List;
      else
        result = objGet;

      return true;
    }

    #endregion
  }
}
