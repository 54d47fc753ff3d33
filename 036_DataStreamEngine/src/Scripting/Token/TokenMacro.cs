/*
 * Builds token processors whose resolver is a TokenResolverBatch of named presenters, and fills
 * those presenters from job objects or sample values. CreateProcessor always adds "System" and
 * adds "Source" and "Target" only when the DataMigration flag is set. Each Update method finds a
 * presenter by name through GetTokenSource and applies a change through UpdateTokenSource. When
 * the resolver is not a TokenResolverBatch or the lookup gives default, the change is skipped
 * silently, so updates only affect presenters that are present on the processor.
 */
using System;
using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataApp.Shared.Engine.Scripting.Token.Model;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.IO.Extentions;

namespace DataStream.Engine.Scripting.Token
{
    public static class TokenMacro
    {

        #region Token Processor (Create)

        /// <summary> Create Token Processor for Job Execution </summary>
        /// <param name="tokenAreas">Define which areas to use;  Areas not enabled won't be changed; regardless of the Data Sent!</param>
        public static TokenProcessor CreateExecution(TokenArea tokenAreas) => CreateProcessor(tokenAreas);

        /// <summary> Create Token Processor filled with demo values </summary>
        /// <param name="tokenAreas">Only Source and Target Supported; for other areas sent SubService </param>
        public static TokenProcessor CreateDemo(TokenArea tokenAreas)
        {
            // Sample values are set only for DataMigration, the one area for which CreateProcessor
            // adds presenters.
            TokenProcessor tokenProcessor = CreateProcessor(tokenAreas);
            if (tokenAreas.HasFlag(TokenArea.DataMigration))
            {
                // Goes through the same path handling as a real file; when no such file exists,
                // DateCreated falls back to the current time.
                tokenProcessor.UpdateSourceFromFileName("Test Dir 1\\Sub Dir 2", "Source File.csv");
                tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", sourceModel =>
                {
                    sourceModel.ContainerID = "Source_Container_ID";
                    sourceModel.ProfileID = "Source_Profile_ID";
                });
                tokenProcessor.UpdateTokenSource<TargetPresenter>("Target", targetModel =>
                {
                    targetModel.ContainerID = "Target_Container_ID";
                    targetModel.FormatID = "Target_Format_ID";
                });
            }
            return tokenProcessor;
        }

        #endregion


        public static void UpdateColumnFromColumn(this TokenProcessor tokenProcessor, IDataColumn columnSource)
        {
            tokenProcessor.UpdateTokenSource<ColumnPresenter>("Column", columnModel =>
            {
                // Ordinal is treated as zero-based so the token shows a one-based position:
                // Ordinal 0 gives Index 1.
                columnModel.Index = columnSource.Ordinal + 1;
                columnModel.Name = columnSource.Name;
            });
        }

        public static void UpdateSource(this TokenProcessor tokenProcessor, ISourceContainer processorSource, ISourceProfile processorProfile)
        {
            tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", sourceModel =>
            {
                sourceModel.ContainerID = processorSource.ExternalID;
                sourceModel.ProfileID = processorProfile.ExternalID;
            });
        }

        public static void UpdateTarget(this TokenProcessor tokenProcessor, IOutputContainer processorOutput, IOutputFormat processorFormat)
        {
            tokenProcessor.UpdateTokenSource<TargetPresenter>("Target", targetModel =>
            {
                targetModel.ContainerID = processorOutput.ExternalID;
                targetModel.FormatID = processorFormat.ExternalID;
            });
        }

        public static void UpdateSourceFromLocation(this TokenProcessor tokenProcessor, ISourceDescriptor sourceDescriptor)
        {
            // A null descriptor leaves the Source presenter as it was instead of clearing it.
            if (sourceDescriptor == null) return;
            tokenProcessor.UpdateSourceFromFileName(sourceDescriptor.Location, sourceDescriptor.Name);
        }

        public static void UpdateSourceFromFileName(this TokenProcessor tokenProcessor, string sourcePath, string fileName)
        {
            try
            {
                // Cleaned path and name are used only for the existence check; the presenter
                // receives the raw arguments. Example: "Test Dir 1\\Sub Dir 2" and "Source
                // File.csv" give Name "Source File", Extension ".csv" and the Location unchanged.
                FileInfo fileInfo = new FileInfo(Path.Combine(sourcePath.CleanPath(string.Empty), fileName.CleanFileName(string.Empty)));
                tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", sourceModel =>
                {
                    sourceModel.DateCreated = fileInfo.Exists ? fileInfo.CreationTime : DateTime.Now;
                    // Row number restarts at zero for each source file.
                    sourceModel.RowNumber = 0L;
                    sourceModel.Name = Path.GetFileNameWithoutExtension(fileName);
                    sourceModel.Location = sourcePath;
                    sourceModel.Extension = Path.GetExtension(fileName);
                });
            }
            catch (Exception)
            {
                // Any exception while building the FileInfo or running the update resets Source to
                // empty strings and the current time, so callers never see a failure here.
                tokenProcessor.UpdateTokenSource<SourcePresenter>("Source", sourceModel =>
                {
                    sourceModel.DateCreated = DateTime.Now;
                    sourceModel.RowNumber = 0L;
                    sourceModel.Name = string.Empty;
                    sourceModel.Location = string.Empty;
                    sourceModel.Extension = string.Empty;
                });
            }
        }

        public static T UpdateTokenSource<T>(this TokenProcessor tokenProcessor, string strName, Action<T> actUpdate)
        {
            T tokenSource = tokenProcessor.GetTokenSource<T>(strName);
            // For presenter classes default(T) is null, so a missing presenter skips the action;
            // the looked-up value is returned either way.
            if (!Equals(tokenSource, default(T))) actUpdate(tokenSource);
            return tokenSource;
        }

        public static T GetTokenSource<T>(this TokenProcessor tokenProcessor, string strName)
        {
            // Only a TokenResolverBatch is searched; any other resolver gives default(T), which
            // turns every Update call into a no-op.
            if (tokenProcessor.Resolver is TokenResolverBatch tokenResolver) 
                return tokenResolver.Source<T>(strName);
            return default(T);
        }


        /// <summary>
        /// Accepts every field name whatever its value.
        /// </summary>
        public static bool FilterField(string fieldName) => true;

        #region Helpers (TokenProcessor)

        private static TokenProcessor CreateProcessor(TokenArea tokenAreas)
        {
            // Kept as its concrete type so presenters can be added after the processor is built.
            TokenResolverBatch tokenResolver = new TokenResolverBatch();
            TokenProcessor tokenProcessor = new TokenProcessor(new TokenParserDirect(), tokenResolver);
            // "System" is registered whatever areas are requested, including none.
            tokenResolver.Add("System", new SystemPresenter());
            if (tokenAreas.HasFlag(TokenArea.DataMigration))
            {
                tokenResolver.Add("Source", new SourcePresenter());
                tokenResolver.Add("Target", new TargetPresenter());
            }
            return tokenProcessor;
        }

        #endregion
    }
}
