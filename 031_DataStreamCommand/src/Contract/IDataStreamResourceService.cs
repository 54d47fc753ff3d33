/*
 * Exposes the shared collection of data profiles as a locatable service.
 */
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Command.Contract
{
    public interface IDataStreamResourceService : IService
    {
        DataProfileCollection DataProfiles { get; }
    }
}
