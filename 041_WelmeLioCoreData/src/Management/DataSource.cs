/*
 * Holds a server, a database and credentials, builds the connection string from them, and creates
 * ADO.NET connections, commands, adapters and parameters. The constructor picks one of two back
 * ends: a data-object factory or a provider factory looked up by provider name. Each Create method
 * uses the data-object factory when it is set and the provider factory otherwise. ConnectString is
 * rebuilt on every read, so changes to UserName or Password reach the next connection created.
 */
using System;
using System.Data;
using System.Data.Common;
using WelmeLio.Core.Data.Dialect.Interface;

namespace WelmeLio.Core.Data.Management
{
	/// <summary>
	/// A database on a server, reached through a data-object factory or, when only the provider
	/// name is known, through the ADO.NET provider factory registered under that name.
	/// </summary>
	public class DataSource
	{
		/// <summary>
		/// Each constructor sets only one of these two factories; the other stays null.
		/// </summary>
		private readonly IDataObjectFactory _dataObjectFactory;
		private readonly DbProviderFactory _providerFactory;
		private readonly string _strServer;
		private readonly string _strDatabase;

		public DataSource(IDataObjectFactory dataObjectFactory, string strServer, string strDatabase)
		{
			_dataObjectFactory = dataObjectFactory;
			_strServer = strServer;
			_strDatabase = strDatabase;
		}

		public DataSource(string strProviderName, string strServer, string strDatabase)
		{
			// DbProviderFactories.GetFactory throws ArgumentException when no provider is
			// registered under that name.
			_providerFactory = DbProviderFactories.GetFactory(strProviderName);
			_strServer = strServer;
			_strDatabase = strDatabase;
		}

		#region Properties

		public string Server => _strServer;

		public string Database => _strDatabase;

		/// <summary>
		/// An empty user name logs on with the Windows account instead.
		/// </summary>
		public string UserName { get; set; } = string.Empty;

		public string Password { get; set; } = string.Empty;

		public string ConnectString
		{
			get
			{
				// Keys are written one by one: Data Source always, Initial Catalog only for a
				// non-empty database name, and then either Windows log-on or a user name with its
				// password.
				var csbConnect = new DbConnectionStringBuilder();
				csbConnect["Data Source"] = _strServer;
				if (!string.IsNullOrEmpty(_strDatabase))
					csbConnect["Initial Catalog"] = _strDatabase;
				// With no user name, Integrated Security is set and any Password value is left out
				// of the string.
				if (string.IsNullOrEmpty(UserName))
				{
					csbConnect["Integrated Security"] = "True";
				}
				else
				{
					csbConnect["User ID"] = UserName;
					csbConnect["Password"] = Password;
				}
				return csbConnect.ConnectionString;
			}
		}

		#endregion

		#region Factory

		public IDbConnection CreateConnection()
		{
			if (_dataObjectFactory != null)
				return _dataObjectFactory.CreateConnection(ConnectString);

			// The connection comes back closed; opening it is up to the caller.
			var dbConnection = _providerFactory.CreateConnection();
			dbConnection.ConnectionString = ConnectString;
			return dbConnection;
		}

		public IDbCommand CreateCommand(IDbConnection dbConnection)
		{
			// The command is bound to the connection the caller passes in, which may be one from
			// CreateConnection.
			var dbCommand = (_dataObjectFactory != null) ? _dataObjectFactory.CreateCommand() : _providerFactory.CreateCommand();
			dbCommand.Connection = dbConnection;
			return dbCommand;
		}

		public IDbDataAdapter CreateDataAdapter(IDbCommand dbCommand)
		{
			var dbAdapter = (_dataObjectFactory != null) ? _dataObjectFactory.CreateAdapter() : _providerFactory.CreateDataAdapter();
			dbAdapter.SelectCommand = dbCommand;
			return dbAdapter;
		}

		public IDbDataParameter CreateParameter(string strName)
		{
			if (_dataObjectFactory != null)
				return _dataObjectFactory.CreateParameter(strName);

			var dbParameter = _providerFactory.CreateParameter();
			dbParameter.ParameterName = strName;
			return dbParameter;
		}

		public IDbDataParameter CreateParameter(string strName, DbType dbType)
		{
			// The name is set first by the other overload, then the type, so both back ends get
			// the same DbType handling.
			var dbParameter = CreateParameter(strName);
			dbParameter.DbType = dbType;
			return dbParameter;
		}

		/// <summary>
		/// Tries the connection once; the failure, if any, is handed back instead of thrown.
		/// </summary>
		public bool OpenAndCloseConnection(out Exception exError)
		{
			exError = null;
			try
			{
				// The using block disposes the connection even when Open throws.
				using (var dbConnection = CreateConnection())
				{
					dbConnection.Open();
					dbConnection.Close();
				}
				return true;
			}
			catch (Exception ex)
			{
				// Every exception type is caught here, so a bad server name, a failed log-on or a
				// bad provider setup all come back as false with the error.
				exError = ex;
				return false;
			}
		}

		#endregion
	}
}
