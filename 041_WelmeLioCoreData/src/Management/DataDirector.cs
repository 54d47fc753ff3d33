/*
 * Holds one shared instance, created on first read of Current, that owns the factory, source and
 * supplier collections for the app domain. The factory and source collections receive the director
 * itself when built, while the supplier collection does not. ResetCachedData empties only the
 * source collection and leaves factories and suppliers untouched.
 */
using WelmeLio.Core.Data.Management.DataSourceSupplier;

namespace WelmeLio.Core.Data.Management
{
    public class DataDirector
    {
        private readonly DataFactoryCollection _dataFactorys;
        private readonly DataSourceCollection _dataSources;
        private readonly DataSourceSupplierCollection _sourceSuppliers;

        private static DataDirector? s_dataDirector = null; // equivalent to gen2 singleton, clr sharable and singular per app domain

        #region Construction

        private DataDirector()
        {
            _dataFactorys = new DataFactoryCollection(this);
            _dataSources = new DataSourceCollection(this);
            _sourceSuppliers = new DataSourceSupplierCollection();
        }

        #endregion
        #region Public overrides

        public DataFactoryCollection Factorys => _dataFactorys;

        public DataSourceCollection Sources => _dataSources;

        public DataSourceSupplierCollection SupplierSources => _sourceSuppliers;

        #endregion
        #region Public methods

        /// <summary>
        /// Creates the instance lazily on the first call; every later call returns that same
        /// object.
        /// </summary>
        static public DataDirector Current
        {
            get
            {
                if (s_dataDirector is null)
                {
                    s_dataDirector = new DataDirector();
                }
                return s_dataDirector;
            }
        }

        public void ResetCachedData()
        {
            _dataSources.Clear();
        }

        #endregion

    }

}
