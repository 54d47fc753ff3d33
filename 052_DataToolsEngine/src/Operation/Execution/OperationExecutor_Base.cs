using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Interface;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Macro;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Interface;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Execution
{
    /// <summary>
    /// Runs an operation on its source table: reads it, lets the operation build its output
    /// table(s) and writes them. The file names and settings are taken when the executor is made,
    /// so a run works from those it was started with.
    /// </summary>
    public abstract class OperationExecutor_Base : IOperationExecutor, IDataCleanTask
    {
        private readonly OperationDefinition_Base _operation;
        private readonly Func<string, DataProfile> _resolveProfile;
        private readonly string _fileNameSource;
        private readonly string _fileNameOutput;
        private readonly TextFileDelimeters _delimitersSource;
        private readonly TextFileDelimeters _delimitersOutput;

        protected OperationExecutor_Base(OperationDefinition_Base operation, Func<string, DataProfile> resolveProfile)
        {
            _operation = operation;
            _resolveProfile = resolveProfile;
            _fileNameSource = operation.FileNameSource;
            _fileNameOutput = operation.FileNameOutput;
            _delimitersSource = (TextFileDelimeters)operation.DelimitersSourceSource.Clone();
            _delimitersOutput = (TextFileDelimeters)operation.DelimetersOutput.Clone();
        }

        public string Name => _operation.Name + ": " + Path.GetFileName(_fileNameSource);
        public string SourceLocation => _fileNameSource;
        public string TargetName => Path.GetFileName(_fileNameOutput);
        public string TargetLocation => _fileNameOutput;

        protected Func<string, DataProfile> ResolveProfile => _resolveProfile;

        public int Execute(DataCleanTracker tracker, IMonitor monitor)
        {
            monitor.SetMessageTemplate("Reading");
            RecordTable source = DelimeterHelper.CreateSourceDescriptor(_delimitersSource,
                Path.GetDirectoryName(_fileNameSource), Path.GetFileName(_fileNameSource), _resolveProfile).ReadTable();

            monitor.Initialise(source.Rows.Count);
            monitor.SetMessageTemplate("Processing row <%TaskPosition%> of <%TaskSize%>");
            IList<KeyValuePair<string, RecordTable>> outputs = Process(source, tracker, monitor);
            if (tracker.CancelRequested || !monitor.Running)
                return tracker.RowCount;

            // Output tables whose names give one file are written to it together, one after another.
            monitor.SetMessageTemplate("Writing");
            foreach (var output in outputs.GroupBy(o => MakeOutputName(o.Key), StringComparer.OrdinalIgnoreCase))
            {
                RecordTable table = output.First().Value;
                foreach (RecordRow row in output.Skip(1).SelectMany(o => o.Value.Rows))
                    AddRow(table, row.GetValues());
                DelimeterHelper.CreateTargetDescriptor(_delimitersOutput, output.Key, _resolveProfile).WriteTable(table);
            }
            monitor.SetMessageTemplate(string.Empty);
            return source.Rows.Count;
        }

        /// <summary>
        /// The output tables, each with the name part added to the output file name (empty for the
        /// output file itself).
        /// </summary>
        protected abstract IList<KeyValuePair<string, RecordTable>> Process(RecordTable source, DataCleanTracker tracker, IMonitor monitor);

        /// <summary>
        /// "out.csv" with part "2" gives "out_2.csv".
        /// </summary>
        private string MakeOutputName(string part)
        {
            if (string.IsNullOrEmpty(part))
                return _fileNameOutput;

            foreach (char chInvalid in Path.GetInvalidFileNameChars())
                part = part.Replace(chInvalid, '_');
            return Path.Combine(Path.GetDirectoryName(_fileNameOutput),
                Path.GetFileNameWithoutExtension(_fileNameOutput) + "_" + part + Path.GetExtension(_fileNameOutput));
        }

        protected static RecordRow AddRow(RecordTable table, IList<string> values)
        {
            RecordRow row = new RecordRow(table);
            row.SetValues(values);
            table.Rows.Add(row);
            return row;
        }
    }
}
