using System.Collections.Generic;

namespace DataApp.Shared.Engine.DataClean.Interface
{
    /// <summary>
    /// A document that uses cleaners (a Job): its references, and saving it (with the cleaners
    /// embedded in it).
    /// </summary>
    public interface ICleanerHost
    {
        IEnumerable<ICleanerReference> CleanerReferences { get; }

        string FileName { get; }

        void Save();
    }
}
