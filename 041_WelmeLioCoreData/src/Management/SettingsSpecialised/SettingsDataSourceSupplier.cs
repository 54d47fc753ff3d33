/*
 * Builds a DataSource from the child setting named after the requested source, under a given root
 * setting. It returns null when no such child exists or the child has no Server value, which lets
 * a supplier chain move on to its next supplier.
 */
using WelmeLio.Core.Data.Management.Interfaces;
using WelmeLio.Core.Architecture.Settings;
using System.Linq;

namespace WelmeLio.Core.Data.Management.SettingsSpecialised
{
	public class SettingsDataSourceSupplier : IDataSourceSupplier
	{
		private readonly Setting _setRoot;

		public SettingsDataSourceSupplier(Setting setRoot) 
		{
			_setRoot = setRoot;
		}

		public DataSource GetDataSource(string strName)
		{
			DataSource dsReturn = null;

			if (_setRoot.Children.Contains(strName))
			{
				var siSource = new SettingsDatabaseInfo(_setRoot.GotoPath(strName));
				if (siSource.HasData())
				{
					dsReturn = new DataSource(siSource.Type, siSource.Server, siSource.Database);
					// A stored null credential becomes an empty string, so the DataSource always
					// receives a string.
					dsReturn.UserName = (siSource.UserName ?? string.Empty);
					dsReturn.Password = (siSource.Password ?? string.Empty);
				}
			}

			return (dsReturn);
		}
	}
}
