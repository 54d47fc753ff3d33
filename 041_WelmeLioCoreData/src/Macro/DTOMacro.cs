/*
 * Wraps Dapper's query and execute calls as extension methods on IScopeInstance, passing the
 * scope's Connection and Transaction to each call so every command runs inside that scope's
 * transaction. Overloads without parameters use Dapper's extension syntax. Those taking a dynamic
 * parameter object call SqlMapper's static methods directly.
 */
using Dapper;
using WelmeLio.Core.Data.CRM.Interface;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Data.Macro
{
    public static class DTOMacro
    {
        public static T FetchSingle<T>(this IScopeInstance scopeInstance, string strQuery)
        {
            // Dapper buffers all rows by default before the first one is taken, and no rows gives
            // default(T).
            return scopeInstance.Connection.Query<T>(strQuery, transaction: scopeInstance.Transaction).FirstOrDefault();
        }
        public static T FetchSingle<T>(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
        {
            // SqlMapper.Query is called as a static method because C# cannot bind extension
            // methods when an argument is dynamic, and the result is assigned to a typed variable
            // so FirstOrDefault binds statically.
            IEnumerable<T> results = SqlMapper.Query<T>(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction);
            return results.FirstOrDefault();
        }

        public static IEnumerable<T> FetchAll<T>(this IScopeInstance scopeInstance, string strQuery)
        {
            return scopeInstance.Connection.Query<T>(strQuery, transaction: scopeInstance.Transaction);
        }

        public static IEnumerable<T> FetchAll<T>(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
        {
            return SqlMapper.Query<T>(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction);
        }

        /// <summary>
        /// Each row comes back as a dynamic object whose members are the result columns.
        /// </summary>
        public static IEnumerable<dynamic> FetchAll(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
        {
            return SqlMapper.Query(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction);
        }

        public static void Execute(this IScopeInstance scopeInstance, string strQuery)
        {
            // The affected-row count that Dapper returns is discarded.
            scopeInstance.Connection.Execute(strQuery, transaction: scopeInstance.Transaction);
        }
        public static void Execute(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
        {
            SqlMapper.Execute(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction);
        }
        public static T ExecuteScalar<T>(this IScopeInstance scopeInstance, string strQuery)
        {
            // Yields the first column of the first row converted to T.
            return scopeInstance.Connection.ExecuteScalar<T>(strQuery, transaction: scopeInstance.Transaction);
        }
        public static T ExecuteScalar<T>(this IScopeInstance scopeInstance, string strQuery, dynamic dynParams)
        {
            return SqlMapper.ExecuteScalar<T>(scopeInstance.Connection, strQuery, dynParams, scopeInstance.Transaction);
        }
    }
}
