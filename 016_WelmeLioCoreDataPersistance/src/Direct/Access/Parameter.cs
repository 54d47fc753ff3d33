/*
 * Holds a named, optionally typed value that CommandExecutor copies into the provider parameter at
 * the same position. Value starts as the NotSet marker. ValueNull maps CLR null to DBNull.Value on
 * write and back on read, and IsNull tests for DBNull.
 */
using System;

namespace WelmeLio.Core.Data.Persistance.Direct.Access
{
    public class Parameter
    {
        /// <summary>
        /// Marker objects compared by reference, so no other value can equal them.
        /// </summary>
        public static readonly object DataEmpty = new object();
        public static readonly object NotSet = new object();

        /// <summary>
        /// When null, CommandExecutor creates the provider parameter without a DbType.
        /// </summary>
        private readonly System.Nullable<System.Data.DbType> _dbType;
        private readonly string _strName = string.Empty;
        private object _objValue = NotSet;

        public Parameter(string strName)
        {
            _strName = strName;
        }
        public Parameter(string strName, System.Data.DbType dbType)
        {
            _strName = strName;
            _dbType = dbType;
        }

        public string Name { get { return _strName; } }
        public object Value
        {
            get { return _objValue; }
            set { _objValue = value; }
        }
        /// <summary>
        /// Example: assigning null stores DBNull.Value; reading ValueNull then returns null, while
        /// Value returns DBNull.Value.
        /// </summary>
        public object ValueNull
        {
            get
            {
                if (object.Equals(_objValue, DBNull.Value))
                    return null;
                else
                    return _objValue;
            }
            set
            {
                if (value == null)
                    _objValue = DBNull.Value;
                else
                    _objValue = value;
            }
        }
        public System.Data.DbType? DBType { get { return _dbType; } }
        public bool IsNull()
        {
            return object.Equals(_objValue, DBNull.Value);
        }
    }
}
