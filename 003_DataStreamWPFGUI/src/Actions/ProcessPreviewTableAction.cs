/*
 * Builds a preview of a job by running the source rows through the data cleaners. The first pass
 * always feeds the rows into an in-memory PreviewTable. A second pass runs only when the target
 * reports preview support: it reopens the source, flags preview mode in the source's value bag,
 * and sends the rows to the real target. It then reads back any text that the target left under
 * "Preview-Result". Both passes share one cleaner executor, and each pass finalises its broker
 * whether the rows complete or throw.
 */
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.Exchange.Shaper;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Descriptor.Target;
using DataStream.Engine.Descriptor.Source;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using DataStream.WPFGUI.WindowView.DataBuilder.Target;
using WelmeLio.Core.Architecture.Interface;
using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.Architecture.AsyncWorker;
using DataApp.Shared.Engine.Exchange.Source.Model;

namespace DataStream.WPFGUI.Actions
{
    /// <summary>
    /// Both passes run inside Execute; Initialise and Abandon do nothing.
    /// </summary>
    public class ProcessPreviewTableAction : IAsynAction<ProcessPreviewTableParams, ProcessPreviewTableResult>
    {
        /// <summary>
        /// Called once when the action starts execution
        /// </summary>
        /// <param name="monitor"></param>
        public void Initialise(Monitor<ProcessPreviewTableParams, ProcessPreviewTableResult> monitor)
        { }

        /// <summary>
        /// Main execution method executed on a background thread. Process and data and return
        /// </summary>
        /// <param name="monitor"></param>
        public void Execute(Monitor<ProcessPreviewTableParams, ProcessPreviewTableResult> monitor)
        {
            // Returned even when the source cannot be opened, so callers always get a table,
            // possibly empty.
            PreviewTable previewTable = new PreviewTable();

            // Stays empty unless the second pass runs and the target writes a result.
            string previewText = string.Empty;

            // Built once and reused by both brokers, so both passes apply the same rules.
            var cleanerExecutor = monitor.Parameter.DataCleaners.CreateExecutor();

            monitor.SetMessageTemplate("Processing");

            //WPFPreview Data
            using (ISource dataIn = monitor.Parameter.Source.CreateSource(null))
            {
                // A null source skips this pass without error.
                if (dataIn != null)
                {
                    PreviewTargetDescriptor preview = new PreviewTargetDescriptor(previewTable);

                    DataCleanTracker cleanTracker = new DataCleanTracker();

                    DataBroker dataBroker = new DataBroker(cleanerExecutor);

                    // The broker reports through the preview table's own monitor, not the
                    // action's.
                    dataBroker.Monitor = previewTable.Monitor;
                    try
                    {

                        SourceData data = new SourceData();

                        // The schema must be opened before any FetchRow, and the broker must be
                        // initialised with it before rows are processed.
                        dataBroker.Initialise(dataIn.OpenSchema(), preview, dataIn.ValueBag, null);

                        // A cancel stops between rows; Finalise is then told the run did not
                        // finish.
                        while (dataIn.FetchRow(data) && monitor.Running)
                        {
                            dataBroker.ProcessRow(cleanTracker, data);
                        }

                        // Running is false after a cancel, so the broker is finalised as
                        // incomplete.
                        dataBroker.Finalise(cleanTracker, monitor.Running);
                    }
                    catch
                    {
                        // Any failure still finalises the broker as incomplete before the
                        // exception propagates.
                        dataBroker.Finalise(cleanTracker, false);
                        throw;
                    }
                    
                }
            } // using (ISource dataIn = monitor.Parameter.Source.CreateSource())

            //----

            if (monitor.Parameter.Target != null && monitor.Parameter.Target.SupportPreview is true)
            {
                // The source is opened afresh because the first pass consumed its rows.
                using (ISource dataIn = monitor.Parameter.Source.CreateSource(null))
                {
                    if (dataIn != null)
                    {
                        DataCleanTracker cleanTracker = new DataCleanTracker();

                        DataBroker dataBroker = new DataBroker(cleanerExecutor);


                        try
                        {

                            SourceData data = new SourceData();


                            //
                            // Inform the Source target that we are in preview mode
                            //
                            dataIn.ValueBag["Preview-Mode"] = true;


                            // The preview-mode flag is set before Initialise so the target can see
                            // it in the value bag.
                            dataBroker.Initialise(dataIn.OpenSchema(), monitor.Parameter.Target, dataIn.ValueBag, null);

                            while (dataIn.FetchRow(data) && monitor.Running)
                            {
                                dataBroker.ProcessRow(cleanTracker, data);
                            }

                            // The result text is read after Finalise, once the target has had the
                            // chance to write it.
                            dataBroker.Finalise(cleanTracker, monitor.Running);

                            //
                            // Support Target formats, that capture their data externally.
                            //

                            previewText = dataIn.ValueBag.GetValue<string>("Preview-Result", string.Empty);


                        }
                        catch
                        {
                            // Same rule as the first pass: finalise as incomplete, then rethrow,
                            // skipping the result text.
                            dataBroker.Finalise(cleanTracker, false);
                            throw;
                        }



                    }
                } // using (ISource dataIn = monitor.Parameter.Source.CreateSource())
            } //  if(monitor.Parameter.Target != null && monitor.Parameter.Target.SupportPreview is true )

            //--------


            monitor.Result = new ProcessPreviewTableResult()
            {
                ResultTable = previewTable,
                ResultText = previewText
            };

            //----------
            monitor.SetMessageTemplate("Processed");

        }

        /// <summary>
        /// Called once when either an error occurs or execution is complete
        /// </summary>
        public void Abandon()
        { }
    }
}
