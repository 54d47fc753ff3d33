/*
 * Runs SQL text or stored procedures against a DataSource through one reused connection and
 * command, and returns rows as a lazy reader sequence, a filled DataTable or DataSet, a scalar, or
 * nothing. Every Execute call goes through CommandBegin, which creates missing objects, opens the
 * connection and copies text, type and timeout. It then rebuilds the provider parameters when
 * their count differs from the ParameterCollection and copies values by position. CommandEnd
 * closes the connection in a finally. Assigning a different DataSource disposes both objects, and
 * ParametersChanged clears the provider parameters, which forces a rebuild. Stored procedures get
 * a trailing @ReturnValue, which is read into ReturnValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Data.Persistance.Management;

namespace WelmeLio.Core.Data.Persistance.Direct.Access
{
    /// <summary>
    /// Holds one connection and one command, which every execution reuses. Each Execute opens the
    /// connection and closes it when done, but the objects live until Dispose or a new DataSource,
    /// so one instance should run only one command at a time.
    /// </summary>
    public class CommandExecutor : IDisposable
    {
        /// <summary>
        /// Makes Dispose idempotent, so CommandDestroy runs at most once even if Dispose is called
        /// again.
        /// </summary>
        private bool _bDisposed = false;
        private DataSource _dsData = null;

        private DbCommand _cmdExecute = null;
        private DbConnection _connDB = null;

        private ParameterCollection _pbParameters = null;

        /// <summary>
        /// Stored procedure unless a constructor or QueryType says otherwise; FromQueryString picks
        /// Text or StoredProcedure from its flag.
        /// </summary>
        private System.Data.CommandType _ctCommandType = System.Data.CommandType.StoredProcedure;
        /// <summary>
        /// Copied to CommandTimeout on each run; the setter clamps negatives, so -5 becomes 0.
        /// </summary>
        private int _intTimeout = 30;
        private string _strCommandText = string.Empty;

        private int _intReturnValue = -1;

        /// <summary>
        /// Leaves DataSource null, so DataSource must be assigned before any Execute call, because
        /// CommandEnsure creates the connection from it.
        /// </summary>
        public CommandExecutor() { }
        /// <summary>
        /// The name-based overloads resolve the name through DataDirector.Current.Sources and
        /// forward to the full constructor, with stored procedure as the default type.
        /// </summary>
        public CommandExecutor(string strDataSourceName) :
            this(DataDirector.Current.Sources[strDataSourceName], string.Empty, System.Data.CommandType.StoredProcedure)
        { }
        public CommandExecutor(DataSource dsData) : this(dsData, string.Empty, System.Data.CommandType.StoredProcedure) { }
        public CommandExecutor(string strDataSourceName, string strSourceQuery) :
            this(DataDirector.Current.Sources[strDataSourceName], strSourceQuery, System.Data.CommandType.StoredProcedure)
        { }
        public CommandExecutor(DataSource dsData, string strSourceQuery) :
            this(dsData, strSourceQuery, System.Data.CommandType.StoredProcedure)
        { }
        public CommandExecutor(string strDataSourceName, string strSourceQuery,
            System.Data.CommandType ctQueryType) :
            this(DataDirector.Current.Sources[strDataSourceName], strSourceQuery, ctQueryType)
        { }
        /// <summary>
        /// CommandEnsure runs here, so the connection and command exist right after construction
        /// and dsData must not be null.
        /// </summary>
        public CommandExecutor(DataSource dsData, string strSourceQuery,
            System.Data.CommandType ctQueryType)
        {
            _dsData = dsData;
            _strCommandText = strSourceQuery;
            _ctCommandType = ctQueryType;
            CommandEnsure();
        }

        /// <summary>
        /// Only an explicit Dispose call releases the command and connection; the finalizer path
        /// just marks the instance disposed and leaves those managed objects alone, as the dispose
        /// pattern requires.
        /// </summary>
        protected virtual void Dispose(bool bManualCall)
        {
            if (!_bDisposed)
            {
                if (bManualCall)
                    CommandDestroy();
                _bDisposed = true;
            }
        }
        ~CommandExecutor() { Dispose(false); }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public DataSource DataSource
        {
            get { return _dsData; }
            set
            {
                // Only a different source tears down the command and connection; the next
                // CommandBegin recreates them from the new source, while Parameters, query text
                // and type are kept.
                if (!object.Equals(_dsData, value))
                {
                    CommandDestroy();
                    _dsData = value;
                }
            }
        }
        public string SourceQuery
        {
            get { return _strCommandText; }
            set
            {
                // SourceQuery and QueryType reach the command only in CommandBegin, so changes
                // take effect on the next Execute call.
                if (!object.Equals(_strCommandText, value))
                    _strCommandText = value;
            }
        }
        public CommandType QueryType
        {
            get { return _ctCommandType; }
            set
            {
                if (!object.Equals(_ctCommandType, value))
                    _ctCommandType = value;
            }
        }
        /// <summary>
        /// The getter creates an empty collection on first use and subscribes to it. The setter
        /// moves the subscription from the old collection to the new one, so only the current
        /// collection can clear the command's parameters. Unsubscribing with a new delegate works
        /// because delegates compare equal by target and method.
        /// </summary>
        public ParameterCollection Parameters
        {
            get
            {
                if (_pbParameters == null)
                {
                    _pbParameters = new ParameterCollection();
                    _pbParameters.ParametersChanged += new EventHandler(m_pbParameters_ParametersChanged);
                }
                return _pbParameters;
            }
            set
            {
                if (!object.Equals(_pbParameters, value))
                {
                    if (_pbParameters != null)
                        _pbParameters.ParametersChanged -= new EventHandler(m_pbParameters_ParametersChanged);
                    _pbParameters = value;
                    if (_pbParameters != null)
                        _pbParameters.ParametersChanged += new EventHandler(m_pbParameters_ParametersChanged);
                }
            }
        }
        public int Timeout
        {
            get { return _intTimeout; }
            set { _intTimeout = Math.Max(0, value); }
        }
        /// <summary>
        /// ExecuteReader and ExecuteScalar never update this, so after them it still holds the
        /// previous run's value.
        /// </summary>
        public int ReturnValue { get { return _intReturnValue; } }

        /// <summary>
        /// An iterator: nothing runs until enumeration starts, and the connection stays open while
        /// the caller loops. The same CommandReaderContext instance is yielded for every row, so
        /// values must be read before moving on. The finally block runs when the loop ends or the
        /// enumerator is disposed, for example on a break inside foreach, and closes the reader and
        /// the connection.
        /// </summary>
        public IEnumerable<CommandReaderContext> ExecuteReader()
        {
            DbDataReader drExecute = null;

            try
            {
                CommandBegin();
                drExecute = _cmdExecute.ExecuteReader();
                CommandReaderContext rcContext = new CommandReaderContext(drExecute);
                while (rcContext.NextRow())
                    yield return rcContext;
            }
            finally
            {
                if (drExecute != null)
                {
                    drExecute.Dispose();
                    drExecute = null;
                }
                CommandEnd();
            }
        }

        public void ExecuteSchema(DataTable tblRet)
        {
            DbDataAdapter daExecute = null;

            try
            {
                CommandBegin();
                // The adapter wraps the already prepared command, so it runs with the parameters
                // and timeout set in CommandBegin.
                daExecute = _dsData.CreateDataAdapter(_cmdExecute) as DbDataAdapter;
                // Adds the result's columns and key information to tblRet without loading rows.
                daExecute.FillSchema(tblRet, SchemaType.Source);
                // Read after the adapter has run, when the provider has filled the return-value
                // parameter.
                StoreReturnValue();
            }
            finally
            {
                if (daExecute != null)
                {
                    daExecute.Dispose();
                    daExecute = null;
                }
                CommandEnd();
            }
        }
        public void ExecuteFill(DataTable tblRet)
        {
            DbDataAdapter daExecute = null;

            try
            {
                CommandBegin();
                daExecute = _dsData.CreateDataAdapter(_cmdExecute) as DbDataAdapter;
                daExecute.Fill(tblRet);
                StoreReturnValue();
            }
            finally
            {
                if (daExecute != null)
                {
                    daExecute.Dispose();
                    daExecute = null;
                }
                CommandEnd();
            }
        }
        public void ExecuteFill(DataSet dsRet)
        {
            DbDataAdapter daExecute = null;

            try
            {
                CommandBegin();
                daExecute = _dsData.CreateDataAdapter(_cmdExecute) as DbDataAdapter;
                daExecute.Fill(dsRet);
                StoreReturnValue();
            }
            finally
            {
                if (daExecute != null)
                {
                    daExecute.Dispose();
                    daExecute = null;
                }
                CommandEnd();
            }
        }
        /// <summary>
        /// Each call runs the command again into a fresh table; ExecuteToDataSet does the same with
        /// a DataSet, which gets one table per result set.
        /// </summary>
        public DataTable ExecuteToTable()
        {
            DataTable tblRet = null;

            tblRet = new DataTable();
            ExecuteFill(tblRet);

            return tblRet;
        }
        public DataSet ExecuteToDataSet()
        {
            DataSet dsRet = null;

            dsRet = new DataSet();
            ExecuteFill(dsRet);

            return dsRet;
        }
        /// <summary>
        /// The result is unboxed with a cast, so T must match the provider's type exactly. An int
        /// column read as long throws InvalidCastException, and so does a DBNull result unless T is
        /// object.
        /// </summary>
        public T ExecuteScalar<T>()
        {
            try
            {
                CommandBegin();
                return (T)_cmdExecute.ExecuteScalar();
            }
            finally { CommandEnd(); }
        }
        public void ExecuteNonQuery()
        {
            try
            {
                CommandBegin();
                _cmdExecute.ExecuteNonQuery();
                StoreReturnValue();
            }
            finally { CommandEnd(); }
        }

        public static CommandExecutor FromQueryString(string strDataSourceName, string strQueryString, bool bStoredProceedure)
        {
            //Declares
            CommandExecutor ceResult = null;
            Parameter pbLoop = null;
            string strExecute = string.Empty;
            Regex reParamToken = new Regex(@"{%(?<tok>[A-Z~][A-Z0-9_#]+)%}",
                RegexOptions.Compiled | RegexOptions.IgnoreCase);

            ceResult = new CommandExecutor(strDataSourceName);
            MatchCollection mcTokens = reParamToken.Matches(strQueryString);
            if (mcTokens.Count == 0)
                strExecute = strQueryString;
            else
            {
                StringBuilder sbQuery = new StringBuilder(strQueryString.Length);
                int intLast = 0;
                string strToken;
                foreach (Match mTest in mcTokens)
                {
                    // Copies the literal text between the end of the previous token and the start
                    // of this one.
                    sbQuery.Append(strQueryString.Substring(intLast, mTest.Index - intLast));
                    strToken = mTest.Groups["tok"].Value;
                    if (!string.IsNullOrEmpty(strToken))
                    {
                        pbLoop = ceResult.Parameters.Add(strToken);
                        if (!bStoredProceedure)
                            sbQuery.Append("@" + pbLoop.Name);
                    }
                    // Moves past the token, so the next gap and the tail appended after the loop
                    // start right after it.
                    intLast = mTest.Index + mTest.Length;
                }
                sbQuery.Append(strQueryString.Substring(intLast, strQueryString.Length - intLast));
                strExecute = sbQuery.ToString();
            }

            ceResult.SourceQuery = strExecute.Trim();
            ceResult.QueryType = bStoredProceedure ?
                CommandType.StoredProcedure :
                CommandType.Text;

            return ceResult;
        }

        /// <summary>
        /// Clearing sets the provider count to zero, which differs from the expected count whenever
        /// any parameter exists, so CommandParametersCheck rebuilds the list on the next run.
        /// </summary>
        private void m_pbParameters_ParametersChanged(object sender, EventArgs e)
        {
            CommandParametersReset();
        }

        /// <summary>
        /// Order matters: CommandEnsure must run before Open, and Check must run before Set,
        /// because Set only writes values when the counts already match.
        /// </summary>
        private void CommandBegin()
        {
            CommandEnsure();
            _connDB.Open();
            _cmdExecute.CommandType = _ctCommandType;
            _cmdExecute.CommandText = _strCommandText;
            _cmdExecute.CommandTimeout = _intTimeout;
            CommandParametersCheck();
            CommandParametersSet();
        }
        /// <summary>
        /// Closes the connection but keeps it and the command, so the next Execute reopens and
        /// reuses them.
        /// </summary>
        private void CommandEnd()
        {
            if (_connDB != null)
                _connDB.Close();
        }
        private void CommandEnsure()
        {
            if (_connDB == null)
                _connDB = _dsData.CreateConnection() as DbConnection;
            if (_cmdExecute == null)
                _cmdExecute = _dsData.CreateCommand(_connDB) as DbCommand;
        }
        /// <summary>
        /// Nulls both fields so that CommandEnsure builds new objects from the current DataSource.
        /// </summary>
        private void CommandDestroy()
        {
            if (_cmdExecute != null)
            {
                _cmdExecute.Parameters.Clear();
                _cmdExecute.Dispose();
                _cmdExecute = null;
            }
            if (_connDB != null)
            {
                _connDB.Dispose();
                _connDB = null;
            }
        }
        private void CommandParametersReset()
        {
            if (_cmdExecute != null)
                _cmdExecute.Parameters.Clear();
        }
        private void CommandParametersCheck()
        {
            if (_pbParameters != null)
            {
                int intSize = (_ctCommandType == CommandType.StoredProcedure) ?
                        _pbParameters.Count + 1 : _pbParameters.Count;
                if (intSize != _cmdExecute.Parameters.Count)
                {
                    int intParam = 0;
                    string strParamName = null;
                    _cmdExecute.Parameters.Clear();
                    for (; intParam < _pbParameters.Count; intParam++)
                    {
                        strParamName = "@" + _pbParameters[intParam].Name;
                        var dbType = _pbParameters[intParam].DBType;
                        if (dbType == null)
                            _cmdExecute.Parameters.Add(_dsData.CreateParameter(strParamName));
                        else
                            _cmdExecute.Parameters.Add(_dsData.CreateParameter(strParamName, dbType.Value));
                    }
                    // Appended after all inputs so that positions 0 to Count-1 line up with the
                    // collection in CommandParametersSet.
                    if (_ctCommandType == CommandType.StoredProcedure)
                    {
                        var pRet = _dsData.CreateParameter("@ReturnValue", DbType.Int32) as DbParameter;
                        pRet.Direction = ParameterDirection.ReturnValue;
                        _cmdExecute.Parameters.Add(pRet);
                    }
                }
            }
        }
        /// <summary>
        /// Copies values by position, not by name, and only when the count matches what
        /// CommandParametersCheck built.
        /// </summary>
        private void CommandParametersSet()
        {
            if (_pbParameters != null)
            {
                int intSize = (_ctCommandType == CommandType.StoredProcedure) ?
                        _pbParameters.Count + 1 : _pbParameters.Count;
                if (intSize == _cmdExecute.Parameters.Count)
                {
                    for (int intParam = 0; intParam < _pbParameters.Count; intParam++)
                        _cmdExecute.Parameters[intParam].Value = _pbParameters[intParam].Value;
                }
            }
        }
        private void StoreReturnValue()
        {
            _intReturnValue = -1;
            if (_ctCommandType == CommandType.StoredProcedure)
            {
                int intRet = _cmdExecute.Parameters.IndexOf("@ReturnValue");
                if (intRet != -1)
                    _intReturnValue = (int)_cmdExecute.Parameters[intRet].Value;
            }
        }
    }
}
