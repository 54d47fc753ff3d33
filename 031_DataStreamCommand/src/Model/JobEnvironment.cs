/*
 * Gives the job engine a function that maps a file extension to a data profile, using the profiles
 * held by the shared resource service.
 */
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataStream.Command.Contract;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using System;

namespace DataStream.Command.Model
{
    internal class JobEnvironment : IJobEnvironment
    {
        private readonly IDataStreamResourceService _sharedResource;

        public JobEnvironment()
        {
            // The resource service must already be registered, because it is located once here and
            // kept for every later lookup.
            _sharedResource = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>();
        }

        public Func<string, DataProfile> ResolveProfile
        {
            get
            {
                return _ResolveProfile;
            }
        }

        private DataProfile _ResolveProfile(string extension)
        {
            return DataProfileHelper.FindFromExtension(_sharedResource.DataProfiles, extension);
        }
    }
}
