/*
 * Holds a named parameter with an optional DbType. Its value starts as the NotSet marker, so an
 * unassigned value can be told apart from null or DBNull.
 */
using System;
using System.Data;

namespace WelmeLio.Core.Data.Direct.Access
{
    public class Parameter
    {
        public static readonly Object DataEmpty = new Object();
        public static readonly Object NotSet = new Object();

        private readonly String _strName = String.Empty;
        private readonly DbType? _dbType;
        private Object _objValue = NotSet;

        public Parameter(String strName)
        { _strName = strName; }

        public Parameter(String strName, DbType dbType)
        { _strName = strName; _dbType = dbType; }

        public String Name
        { get { return _strName; } }

        public Object Value
        { get { return _objValue; } set { _objValue = value; } }

        public Object ValueNull
        {
            get { return IsNull() ? null : _objValue; }
            // Setting null stores DBNull.Value, and reading it back gives null, so ValueNull
            // round-trips null while Value exposes DBNull.
            set { _objValue = value ?? DBNull.Value; }
        }

        public DbType? DBType
        { get { return _dbType; } }

        public Boolean IsNull()
        { return Object.Equals(_objValue, DBNull.Value); }

    }
}
