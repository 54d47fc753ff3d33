/*
 * Wraps a lazily created connection and command taken from a DataSource and runs queries through
 * them. Every Execute method follows the same path: CommandBegin makes sure both objects exist,
 * opens the connection, copies the query type, text and timeout onto the command, rebuilds the
 * command's parameters if needed and copies their values; the call then runs, and CommandEnd
 * closes the connection in a finally block. Any change to the Parameters collection clears the
 * command's parameters, so the next call rebuilds them. For stored procedures an extra
 * @ReturnValue parameter is added, and its value is saved in ReturnValue after non-query and fill
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using WelmeLio.Core.Data.Management;

namespace WelmeLio.Core.Data.Direct.Access
{
	/// <summary>
	/// Wraps one connection and one command from a DataSource and keeps both until Dispose or a
	/// new DataSource. Each Execute call opens the connection and closes it again before
	/// returning, so no connection stays open between calls.
	/// </summary>
	public class CommandExecutor : IDisposable
	{
		#region Constructors
		/// <summary>
		/// Sets no DataSource, so one must be assigned through the DataSource property before any
		/// Execute call.
		/// </summary>
		public CommandExecutor()
		{
		}

		public CommandExecutor(string strDataSourceName)
			: this(DataDirector.Current.Sources[strDataSourceName], string.Empty, CommandType.StoredProcedure)
		{
		}

		public CommandExecutor(DataSource dsData)
			: this(dsData, string.Empty, CommandType.StoredProcedure)
		{
		}

		public CommandExecutor(string strDataSourceName, string strSourceQuery)
			: this(DataDirector.Current.Sources[strDataSourceName], strSourceQuery, CommandType.StoredProcedure)
		{
		}

		public CommandExecutor(DataSource dsData, string strSourceQuery)
			: this(dsData, strSourceQuery, CommandType.StoredProcedure)
		{
		}

		public CommandExecutor(string strDataSourceName, string strSourceQuery, CommandType ctQueryType)
			: this(DataDirector.Current.Sources[strDataSourceName], strSourceQuery, ctQueryType)
		{
		}

		/// <summary>
		/// The constructors that take no query type use CommandType.StoredProcedure. The connection
		/// and command are created here right away, but the connection is not opened until a
		/// command runs.
		/// </summary>
		public CommandExecutor(DataSource dsData, string strSourceQuery, CommandType ctQueryType)
		{
			_dsData = dsData;

			_strCommandText = strSourceQuery;
			_ctCommandType = ctQueryType;

			CommandEnsure();
		}

		#endregion

		#region Destructor

		/// <summary>
		/// A finalizer call passes false and touches no managed objects. The command and connection
		/// are disposed only by an explicit Dispose, and a second call does nothing.
		/// </summary>
		protected virtual void Dispose(bool bManualCall)
		{
			// Don't do anything if it is multiple carlls
			if (_bDisposed == false)
			{
				// only clean up for manual calls
				if (bManualCall == true)
				{
					CommandDestroy();
				}
			}
			_bDisposed = true;
		}

		~CommandExecutor()
		{
			Dispose(false);
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Properties
		private bool _bDisposed = false;
		private DataSource _dsData = null;

		private CommandType _ctCommandType = CommandType.StoredProcedure;
		private int _intTimeout = 30;
		private string _strCommandText = string.Empty;
		private int _intReturnValue = -1;

		private DbCommand _cmdExecute = null;
		private DbConnection _connDB = null;

		private ParameterCollection _pbParameters = null;

		/// <summary>
		/// Assigning a different source disposes the current command and connection. New ones are
		/// created from the new source on the next Execute call.
		/// </summary>
		public DataSource DataSource
		{
			get { return _dsData; }
			set
			{
				if (Object.Equals(_dsData, value) == false)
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
				if (Object.Equals(_strCommandText, value) == false)
				{
					_strCommandText = value;
				}
			}
		}

		public CommandType QueryType
		{
			get { return _ctCommandType; }
			set
			{
				if (Object.Equals(_ctCommandType, value) == false)
				{
					_ctCommandType = value;
				}
			}
		}

		/// <summary>
		/// Created on first read. Only the collection currently assigned is subscribed to
		/// ParametersChanged, so edits to a collection that has been replaced no longer clear the
		/// command's parameters.
		/// </summary>
		public ParameterCollection Parameters
		{
			get
			{
				if (_pbParameters == null)
				{
					_pbParameters = new ParameterCollection();
					_pbParameters.ParametersChanged += new EventHandler(_pbParameters_ParametersChanged);
				}
				return _pbParameters;
			}
			set
			{
				if (Object.Equals(_pbParameters, value) == false)
				{
					if (_pbParameters != null)
					{
						_pbParameters.ParametersChanged -= new EventHandler(_pbParameters_ParametersChanged);
					}
					_pbParameters = value;
					if (_pbParameters != null)
					{
						_pbParameters.ParametersChanged += new EventHandler(_pbParameters_ParametersChanged);
					}
				}
			}
		}

		public int Timeout
		{
			get { return _intTimeout; }
			// Negative values are clamped, so -5 becomes 0. Zero is passed unchanged to
			// DbCommand.CommandTimeout.
			set { _intTimeout = Math.Max(0, value); }
		}

		/// <summary>
		/// Holds -1 until a stored-procedure call stores a return value. It is reset to -1 by every
		/// non-query or fill call.
		/// </summary>
		public int ReturnValue
		{
			get { return _intReturnValue; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// This is an iterator, so nothing runs until the result is enumerated. The same context
		/// object is yielded for every row. The reader is disposed and the connection closed only
		/// when enumeration ends or the enumerator is disposed. ReturnValue is not updated.
		/// </summary>
		public IEnumerable<CommandReaderContext> ExecuteReader()
		{
			DbDataReader drExecute = null;
			try
			{
				CommandBegin();

				drExecute = _cmdExecute.ExecuteReader();

				CommandReaderContext rcContext = new CommandReaderContext(drExecute);

				while (rcContext.NextRow() == true)
				{
					yield return rcContext;
				}
			}
			finally
			{
				// close the reader
				if (drExecute != null)
				{
					drExecute.Dispose();
					drExecute = null;
				}

				// Make sure to disconnect
				CommandEnd();
			}
		}

		/// <summary>
		/// Loads only column metadata into the table, not rows.
		/// </summary>
		public void ExecuteSchema(DataTable tblRet)
		{
			DbDataAdapter dapFill = null;
			try
			{
				CommandBegin();

				// create adapter
				dapFill = _dsData.CreateDataAdapter(_cmdExecute) as DbDataAdapter;

				// fill dbataset
				dapFill.FillSchema(tblRet, SchemaType.Source);

				StoreReturnValue();
			}
			finally
			{
				if (dapFill != null)
				{
					dapFill.Dispose();
					dapFill = null;
				}

				CommandEnd();
			}
		}

		public void ExecuteFill(DataTable tblRet)
		{
			DbDataAdapter dapFill = null;
			try
			{
				CommandBegin();

				// create adapter
				dapFill = _dsData.CreateDataAdapter(_cmdExecute) as DbDataAdapter;

				// fill dbataset
				dapFill.Fill(tblRet);

				StoreReturnValue();
			}
			finally
			{
				if (dapFill != null)
				{
					dapFill.Dispose();
					dapFill = null;
				}

				CommandEnd();
			}
		}

		public void ExecuteFill(DataSet dsRet)
		{
			DbDataAdapter dapFill = null;
			try
			{
				CommandBegin();

				// create adapter
				dapFill = _dsData.CreateDataAdapter(_cmdExecute) as DbDataAdapter;

				// fill dbataset
				dapFill.Fill(dsRet);

				StoreReturnValue();
			}
			finally
			{
				if (dapFill != null)
				{
					dapFill.Dispose();
					dapFill = null;
				}

				CommandEnd();
			}
		}

		/// <summary>
		/// Both To methods create a new empty container on each call and fill it through
		/// ExecuteFill, so ReturnValue is updated as well.
		/// </summary>
		public DataTable ExecuteToTable()
		{
			DataTable dtRet = null;

			dtRet = new DataTable();

			ExecuteFill(dtRet);

			return dtRet;
		}

		public DataSet ExecuteToDataSet()
		{
			DataSet dsRet = null;

			dsRet = new DataSet();

			ExecuteFill(dsRet);

			return dsRet;
		}

		/// <summary>
		/// The raw object from the provider is cast straight to T, so T must match the type the
		/// provider returns for the first column. ReturnValue is not updated.
		/// </summary>
		public T ExecuteScalar<T>()
		{
			try
			{
				CommandBegin();

				return (T)_cmdExecute.ExecuteScalar();
			}
			finally
			{
				CommandEnd();
			}
		}

		public void ExecuteNonQuery()
		{
			try
			{
				CommandBegin();

				_cmdExecute.ExecuteNonQuery();

				StoreReturnValue();
			}
			finally
			{
				CommandEnd();
			}
		}

		#endregion

		#region Static Methods
		/// <summary>
		/// Replaces each {%name%} token with a parameter. A name starts with a letter or ~ and has
		/// at least one more letter, digit, _ or #. With bStoredProceedure false, "SELECT * FROM T
		/// WHERE Id = {%Id%}" becomes "... Id = @" plus the added parameter's Name. With true, the
		/// token is dropped, so "MyProc {%Id%}" trims to "MyProc". In both cases the parameter is
		/// still added to the collection.
		/// </summary>
		public static CommandExecutor FromQueryString(string strDataSourceName, string strQueryString, bool bStoredProceedure)
		{
			CommandExecutor ceRet = null;

			Parameter pParameter = null;

			string strPostfix = string.Empty;

			Regex rxParamBlock = new Regex(@"{%(?<tok>[A-Z~][A-Z0-9_#]+)%}", RegexOptions.Compiled | RegexOptions.IgnoreCase);

			ceRet = new CommandExecutor(strDataSourceName);

			MatchCollection mcParamMatches = rxParamBlock.Matches(strQueryString);
			if (mcParamMatches.Count == 0)
			{
				strPostfix = strQueryString;
			}
			else
			{
				StringBuilder sbBuilder = new StringBuilder(strQueryString.Length);
				int iOutIndex = 0;
				string strParamName;

				foreach (Match mcParam in mcParamMatches)
				{
					// Copy everything before the index found
					sbBuilder.Append(strQueryString.Substring(iOutIndex, mcParam.Index - iOutIndex));

					// Get the token
					strParamName = mcParam.Groups["tok"].Value;

					// make sure the token is valid
					if (string.IsNullOrEmpty(strParamName) == false)
					{
						// Add the parameter
						pParameter = ceRet.Parameters.Add(strParamName);

						// Add AT-symbol for wrapped queries
						if (bStoredProceedure == false)
						{
							sbBuilder.Append("@" + pParameter.Name);
						}
					}

					// Moves the copy position past the token so the next slice starts after it.
					iOutIndex = mcParam.Index + mcParam.Length;
				}

				// Add the rest of the query to the string
				sbBuilder.Append(strQueryString.Substring(iOutIndex, strQueryString.Length - iOutIndex));

				// grab the final string for the query
				strPostfix = sbBuilder.ToString();
			}
			// Trim removes the whitespace left behind by dropped stored-procedure tokens.
			ceRet.SourceQuery = strPostfix.Trim();
			ceRet.QueryType = (bStoredProceedure == true) ? CommandType.StoredProcedure : CommandType.Text;

			return ceRet;
		}
		#endregion

		#region Events
		/// <summary>
		/// Clearing the command's parameters makes the count no longer match, which forces
		/// CommandParametersCheck to rebuild them on the next call.
		/// </summary>
		void _pbParameters_ParametersChanged(object sender, EventArgs e)
		{
			CommandParametersReset();
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// The order matters here. Type and text must be set before the parameter check, because
		/// the expected parameter count depends on the query type.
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
		/// The connection is only closed, not disposed, so the next CommandBegin can reopen it.
		/// </summary>
		private void CommandEnd()
		{
			if (_connDB != null)
			{
				_connDB.Close();
			}
		}

		private void CommandEnsure()
		{
			if (_connDB == null)
			{
				_connDB = _dsData.CreateConnection() as DbConnection;
			}

			if (_cmdExecute == null)
			{
				_cmdExecute = _dsData.CreateCommand(_connDB) as DbCommand;
			}
		}

		private void CommandDestroy()
		{
			// delete command object
			if (_cmdExecute != null)
			{
				_cmdExecute.Parameters.Clear();

				_cmdExecute.Dispose();
				_cmdExecute = null;
			}

			// ditch connection
			if (_connDB != null)
			{
				_connDB.Dispose();
				_connDB = null;
			}
		}

		private void CommandParametersReset()
		{
			if (_cmdExecute != null)
			{
				_cmdExecute.Parameters.Clear();
			}
		}

		private void CommandParametersCheck()
		{
			if (_pbParameters != null)
			{
				// check the command's version of the parameters matches the internal parameters
				if (((_ctCommandType == CommandType.StoredProcedure) ? _pbParameters.Count + 1 : _pbParameters.Count) != _cmdExecute.Parameters.Count)
				{
					int iParamIndex = 0;
					string strName = null;

					// clear all parameters from command
					_cmdExecute.Parameters.Clear();

					// copy each parameter from our storage
					for (; iParamIndex < _pbParameters.Count; ++iParamIndex)
					{
						// Each command parameter gets an "@" prefix. If no DbType is set, the type
						// is left to the source.
						strName = "@" + _pbParameters[iParamIndex].Name;

						DbType? dtType = _pbParameters[iParamIndex].DBType;
						if (dtType == null)
						{
							_cmdExecute.Parameters.Add(_dsData.CreateParameter(strName));
						}
						else
						{
							_cmdExecute.Parameters.Add(_dsData.CreateParameter(strName, dtType.Value));
						}
					}

					if (_ctCommandType == CommandType.StoredProcedure)
					{
						var pParam = _dsData.CreateParameter("@ReturnValue", System.Data.DbType.Int32) as DbParameter;
						pParam.Direction = System.Data.ParameterDirection.ReturnValue;

						// Add our return parameter for the store procedure
						_cmdExecute.Parameters.Add(pParam);
					}
				}
			}
		}

		private void CommandParametersSet()
		{
			if (_pbParameters != null)
			{
				// make sure there's the same amount of parameters
				if (((_ctCommandType == CommandType.StoredProcedure) ? _pbParameters.Count + 1 : _pbParameters.Count) == _cmdExecute.Parameters.Count)
				{
					for (int iParamIndex = 0; iParamIndex < _pbParameters.Count; ++iParamIndex)
					{
						_cmdExecute.Parameters[iParamIndex].Value = _pbParameters[iParamIndex].Value;
					}
				}
			}
		}

		private void StoreReturnValue()
		{
			_intReturnValue = -1;

			if (_ctCommandType == CommandType.StoredProcedure)
			{
				// find the parameter that has the return-value
				int iReturnValuePos = _cmdExecute.Parameters.IndexOf("@ReturnValue");
				if (iReturnValuePos != -1)
				{
					// get the return value from that parameter
					_intReturnValue = (int)_cmdExecute.Parameters[iReturnValuePos].Value;
				}
			}
		}

		#endregion
	}
}
