using System.Linq;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using WelmeLio.Core.Collections.List.Indexed;

namespace DataApp.Shared.Engine.DataLocation.Location
{
    /// <summary>
    /// The locations open in the navigation panel, in display order.
    /// </summary>
    public class LocationCollection : SyncableIndexed<ILocation>
    {
        public LocationCollection()
        {
        }

        /// <summary>
        /// Removes the locations that can no longer be reached.
        /// </summary>
        public void RemoveInvalid()
        {
            foreach (ILocation location in this.Where(location => location == null || !location.IsValid()).ToList())
                Remove(location);
        }
    }
}
