/*
 * Declares members that expose a DataSource and create connections and commands.
 */
using WelmeLio.Core.Data.Management;
using System.Data;

namespace WelmeLio.Core.Data.Persistance.Direct.Access
{
	public interface IDataSourceContext
	{
		DataSource DataSource { get; }

		IDbConnection CreateConnection();
		IDbCommand CreateCommand();
	}
}
