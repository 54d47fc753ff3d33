using System.Collections.Generic;
using System.Dynamic;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Model
{
    /// <summary>
    /// JSON Object node that has child member values
    /// </summary>
    public class JSONObject : JSONNode
    {
        public JSONObject()
        {
            _Value = new Dictionary<string, object>();
        }

        /// <summary>
        /// A missing member returns false, which makes the dynamic binder throw rather than give
        /// null.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            object objTemp;
            if (!Value.TryGetValue(binder.Name, out objTemp))
            {
                result = null;
                return false;
            }
            // If the object is an array, we will pass back a list, because that's all a .net array is
            if (objTemp is JSONArray)
            {
                result = ((JSONArray)objTemp).List;
            }
            else
            {
                result = objTemp;
            }
            return true;
        }

        private Dictionary<string, object> Value
        {
            get { return _Value as Dictionary<string, object>; }
        }

    }
}
