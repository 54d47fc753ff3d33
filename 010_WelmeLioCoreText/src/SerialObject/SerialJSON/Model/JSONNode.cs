using System.Dynamic;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Model
{
    /// <summary>
    /// Base class for JSON DOM items
    /// </summary>
    public abstract class JSONNode : DynamicObject
    {
        private object _objValue;

        /// <summary>
        /// Each subclass stores its own collection here and reads it back through a cast; a
        /// mismatched type gives null.
        /// </summary>
        protected object _Value { get { return _objValue; } set { _objValue = value; } }

        /// <summary>
        /// This node is a object
        /// </summary>
        public bool IsObject
        {
            get { return this is JSONObject; }
        }

        /// <summary>
        /// This node is an array
        /// </summary>
        public bool IsArray
        {
            get { return this is JSONArray; }
        }

        /// <summary>
        /// Return the typed object or NULL if not one
        /// </summary>
        public JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        /// <summary>
        /// Return the typed array or NULL if not one
        /// </summary>
        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

    }
}
