/*
 * Holds the application's data profile collection. It loads the collection from the environment
 * the first time it is read and saves it back whenever it changes. The application-scope lifecycle
 * hooks do nothing.
 */
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.Helper;
using DataStream.Command.Contract;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using System;

namespace DataStream.Command.Services
{
    public class DataStreamResourceService : IDataStreamResourceService, IScopeApplication
    {
        private DataProfileCollection _dataProfiles = null;
        private const string MRU_CLEANER_SETTING_NAME = "MRUListCleaner";
        private const string MRU_JOB_SETTING_NAME = "MRUListJob";

        public DataProfileCollection DataProfiles
        {
            get
            {
                // Loaded only once, and the change handler is attached only on that first load.
                // Later reads return the same instance, so a change made through any caller
                // triggers a save.
                if (_dataProfiles == null)
                {
                    IAppEnvironmentService environment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
                    _dataProfiles = DataProfileHelperLocal.LoadProfiles(environment);
                    _dataProfiles.CollectionChanged += _dataProfiles_CollectionChanged;
                }
                return _dataProfiles;
            }
        }

        void IScopeApplication.InitialiseApplication()
        {
        }

        void IScopeApplication.StartApplication()
        {
        }

        void IScopeApplication.CloseApplication(Exception expError)
        {
        }

        /// <summary>
        /// Saves the whole collection on every change event, so adding one profile writes all of
        /// them again.
        /// </summary>
        private void _dataProfiles_CollectionChanged(IObservableCollectionIndexed<DataProfile> sender, CollectionChangeEventIndexedEventArgs<DataProfile> args)
        {
            DataProfileHelperLocal.SaveProfiles(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>(), _dataProfiles);
        }
    }
}
