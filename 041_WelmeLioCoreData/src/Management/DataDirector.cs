using WelmeLio.Core.Data.Dialect;
using WelmeLio.Core.Data.Management.ConnectionInterface;
using WelmeLio.Core.Data.Management.ConnectionInterface.OleDb;
using WelmeLio.Core.Data.Schema.DatabaseProvider.OleDbHosted;
using WelmeLio.Core.Data.Management.DataProvider.TableDialect;
using WelmeLio.Core.Data.Management.DataProvider.TableEnricher;
using WelmeLio.Core.Data.Management.DataProvider.TableValidator;
using WelmeLio.Core.Data.Management.DataProvider.TableValueRules;
using WelmeLio.Core.Data.Management.TableResource;
using WelmeLio.Core.Data.Management.TableResource.ResourceManager;
using WelmeLio.Core.Data.Management.Entities;
using WelmeLio.Core.Data.Management.Entities.Interface.EntitySelector;
using WelmeLio.Core.Data.Management.Entities.Interface.SourceSelection;
using WelmeLio.Core.Data.Management.Entities.SourceSelection;
using WelmeLio.Core.Data.Management.Entities.SourceSelection.Selector;
using WelmeLio.Core.Data.Management.EntityResource;
using WelmeLio.Core.Data.Management.DataAccess;
using WelmeLio.Core.Data.Management.EventLogging.EntityLogging;
using WelmeLio.Core.Data.Management.EventLogging.SchemaLogging;
using WelmeLio.Core.Data.Management.Interfaces.DataAccess.Structure;
using WelmeLio.Core.Data.Management.EventLogging;
using WelmeLio.Core.Data.Management.DataSourceSupplier;
using WelmeLio.Core.Data.Management.EntityResource.Resource;
using WelmeLio.Core.Data.Management.TableResource.Resource;
using WelmeLio.Core.Data.Management.EntityResource.ResourceManager;

namespace WelmeLio.Core.Data.Management
{
    public class DataDirector
    {
        private readonly DataFactoryCollection _dataFactorys;
        private readonly DataSourceCollection _dataSources;
        private readonly DataSourceSupplierCollection _sourceSuppliers;

        /// <summary>
        /// Created lazily by Current; the null check is not locked, so two threads racing on first
        /// access can each build an instance.
        /// </summary>
        private static DataDirector? s_dataDirector = null; // equivalent to gen2 singleton, clr sharable and singular per app domain

        #region Construction

        private DataDirector()
        {
            // The factory and source collections get this director as their owner; the supplier
            // collection is built without one.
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
            // Clears only the data sources; factories and suppliers stay registered.
            _dataSources.Clear();
        }

        #endregion

    }

}
