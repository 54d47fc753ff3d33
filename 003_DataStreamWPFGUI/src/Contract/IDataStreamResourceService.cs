/*
 * Declares a service contract that gathers shared resources the GUI reads from one place:
 * processing objects, profile and default-value stores, a cleaner cache, and separate
 * most-recently-used file lists for locations, jobs and cleaners. Two parameterless refresh
 * methods sit beside the properties, one for settings and one for default values; nothing in the
 * contract fixes when they must be called.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine;
using DataStream.WPFGUI.Model;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WPFGUI.FileCollection;

namespace DataStream.WPFGUI.Contract
{
    public interface IDataStreamResourceService : IService
    {

        Background SharedProcessor { get; }

        JobExecuteManager JobProcessor { get; }

        DataProfileCollection DataProfiles { get; }

        JobRuleDefaultValues DefaultValues { get; }

        OpenCleanerCache OpenCleanerCache { get; }

        //------------------


        MRUFileCollection MRUFilesLocation { get; }

        /// <summary>
        /// The most recently used files - Jobs 
        /// </summary>
        MRUFileCollection MRUFilesJob { get; }
   
        /// <summary>
        /// The most recently used files - Cleaners 
        /// </summary>
        MRUFileCollection MRUFilesCleaner { get; }

        //----------------

        void RefreshSettings();

        void RefreshDefaultValues();


    }
}
