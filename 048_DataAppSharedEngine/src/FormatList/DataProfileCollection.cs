using System.Collections.Generic;
using WelmeLio.Core.Collections.List.Indexed;

namespace DataApp.Shared.Engine.FormatList
{
    /// <summary>
    /// The data profiles known to an application; every change raises CollectionChanged.
    /// </summary>
    public class DataProfileCollection : SyncableIndexed<DataProfile>
    {
        public DataProfileCollection()
        {
        }

        public DataProfileCollection(IEnumerable<DataProfile> enumProfiles) : base(enumProfiles)
        {
        }
    }
}
