/*
 * WriteLog builds a new token processor for each call from the source, output container and format
 * given at construction, sets the Target name to the name passed in, resolves the template into
 * one line, and appends that line to FilePath under a lock that every instance shares.
 */
using System;
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataApp.Shared.Engine.Scripting.Token.Model;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Scripting.Token;
using WelmeLio.Core.Text.Serialisation.Scripting;

namespace DataStream.Engine.Descriptor.Logger
{
    /// <summary>
    /// Adds a line to a log file for each target written: the template with its tokens of the
    /// system, the source and the target ({Source.Name}, {Target.Name} ...) resolved. Tasks
    /// running side by side write one line at a time.
    /// </summary>
    public class LoggerDescriptorFile : ILoggerDescriptor
    {
        /// <summary>
        /// Static, so every logger in the process waits on this one lock, even loggers writing
        /// different files; two tasks therefore can't interleave their lines.
        /// </summary>
        private static readonly object s_lockWrite = new object();

        private readonly string _template;
        private readonly Encoding _encoding;
        private readonly ISourceDescriptor _source;
        private readonly IOutputContainer _container;
        private readonly IOutputFormat _format;

        public LoggerDescriptorFile(string filePath, string template, Encoding encoding, ISourceDescriptor source, IOutputContainer container, IOutputFormat format)
        {
            FilePath = filePath;
            _template = template;
            _encoding = encoding;
            _source = source;
            _container = container;
            _format = format;
        }

        public string FilePath { get; }

        public void WriteLog(string targetName)
        {
            TokenProcessor tokenProcessor = TokenMacro.CreateExecution(TokenArea.DataMigration);
            tokenProcessor.UpdateSourceFromLocation(_source);
            tokenProcessor.UpdateTarget(_container, _format);
            tokenProcessor.UpdateTokenSource<TargetPresenter>("Target", targetModel => targetModel.Name = targetName);
            string strLine = tokenProcessor.ResolveStringTokens(_template, string.Empty);

            lock (s_lockWrite)
            {
                // FilePath needs a folder part: for a bare file name GetDirectoryName gives an
                // empty string, which CreateDirectory rejects.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // AppendAllText creates the file when it is missing.
                File.AppendAllText(FilePath, strLine + Environment.NewLine, _encoding);
            }
        }
    }
}
