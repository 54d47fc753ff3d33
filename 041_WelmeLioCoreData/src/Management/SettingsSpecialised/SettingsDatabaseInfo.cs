/*
 * Wraps one settings node that describes a database connection and reads or writes its Type,
 * Server, Database, UserName and Password children by name. Each getter falls back to a default
 * when the child is absent: Type to "System.Data.SqlClient", the others to an empty string.
 * HasData treats the node as usable only when a Server child exists and holds a value.
 */
using WelmeLio.Core.Architecture.Settings;
using System;
using System.Diagnostics.Contracts;

namespace WelmeLio.Core.Data.Management.SettingsSpecialised
{
	public class SettingsDatabaseInfo
	{
		private readonly Setting _setDBRoot;

		public SettingsDatabaseInfo(Setting setRoot)
		{
			Contract.Requires(setRoot != null);
			_setDBRoot = setRoot;
		}

		public String Type
		{
			get
			{
				return (_setDBRoot.GetValue<String>("Type", "System.Data.SqlClient"));
			}
			set
			{
				// Setting a property writes the child under the same key its getter reads, so a
				// later get returns this value instead of the default.
				_setDBRoot["Type"] = value;
			}
		}

		public String Server
		{
			get
			{
				return (_setDBRoot.GetValue<String>("Server", String.Empty));
			}
			set
			{
				_setDBRoot["Server"] = value;
			}
		}

		public String Database
		{
			get
			{
				return (_setDBRoot.GetValue<String>("Database", String.Empty));
			}
			set
			{
				_setDBRoot["Database"] = value;
			}
		}

		public String UserName
		{
			get
			{
				return (_setDBRoot.GetValue<String>("UserName", String.Empty));
			}
			set
			{
				_setDBRoot["UserName"] = value;
			}
		}

		public String Password
		{
			get
			{
				return (_setDBRoot.GetValue<String>("Password", String.Empty));
			}
			set
			{
				_setDBRoot["Password"] = value;
			}
		}

		public Boolean HasData()
		{
			if (_setDBRoot == null)
				return (false);

			// Only Server is tested, so a node that has a Database but no Server counts as having
			// no data.
			var setNode = _setDBRoot.GotoPath("Server");
			if (setNode == null)
				return (false);

			return (setNode.HasValue());
		}
	}
}
