/*
 * Gives the job engine a way to resolve a data profile from a file extension. It searches the
 * profiles held by the application's resource service, which is looked up once when the object is
 * built.
 */
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.WPFGUI.Contract;
using WelmeLio.Core.Architecture.ZoneManager;
using System;

namespace DataStream.WPFGUI.Model
{
    internal class JobEnvironment : IJobEnvironment
    {
        private readonly IDataStreamResourceService _sharedResource;

        public JobEnvironment()
        {
            _sharedResource = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>();
        }

        public Func<string, DataProfile> ResolveProfile => _ResolveProfile;

        private DataProfile _ResolveProfile(string extension)
        {
            return DataProfileHelper.FindFromExtension(_sharedResource.DataProfiles, extension);
        }
    }
}
