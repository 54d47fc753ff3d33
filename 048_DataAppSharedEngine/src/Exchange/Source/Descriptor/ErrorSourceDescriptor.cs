/*
 * Keeps a failed source in the list of sources with its name and location, so the failure surfaces
 * when the source is read rather than when the list is built.
 */
using System;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Descriptor
{
    /// <summary>
    /// Stands for a source that could not be made; reading it throws its error.
    /// </summary>
    public class ErrorSourceDescriptor : ISourceDescriptor
    {
        public ErrorSourceDescriptor(string name, string location, Exception error)
        {
            Name = name;
            Location = location;
            Error = error;
        }

        public string Name { get; }

        public string Location { get; }

        public ISourceInstanceDescriptor Instance => null;

        public DataProfile Profile => null;

        public Exception Error { get; }

        public RecordTable ReadTable()
        {
            // Throwing the stored exception object again replaces its stack trace with the one
            // from this call.
            throw Error;
        }
    }
}
