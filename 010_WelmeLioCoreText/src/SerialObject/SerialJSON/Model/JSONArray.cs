/*
 * Wraps a List<JSONNode> as a dynamic JSON array node. Its count, its enumeration and dynamic
 * integer indexing all read that one list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Model
{
    /// <summary>
    /// JSON Array object
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<object>
    {
        public JSONArray()
        {
            _Value = new List<JSONNode>();
        }

        public int Count { get { return Value.Count; } }

        public IEnumerator<object> GetEnumerator()
        {
            return Value.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Value.GetEnumerator();
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            // The first index is cast straight to int, so an index of any other type throws
            // InvalidCastException instead of returning false.
            int intIndex = (int)indexes[0];
            result = Value[intIndex];
            return true;
        }

        /// <summary>
        /// Gives code in the same assembly the same underlying list, so any change made through it
        /// shows in this array.
        /// </summary>
        internal List<JSONNode> List
        {
            get { return _Value as List<JSONNode>; }
        }
        private List<JSONNode> Value
        {
            get { return _Value as List<JSONNode>; }
        }

    }
}
