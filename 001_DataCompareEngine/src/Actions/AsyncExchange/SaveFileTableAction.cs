/*
 * Copies the rows of a report source into a target built from the adapter, reporting progress
 * through the monitor. Execute opens the target with the source columns, writes rows in order,
 * then closes it. On an exception it closes with false and rethrows. The result echoes back the
 * adapter and view flag.
 */
using System;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataCompare.Engine.Actions.AsyncExchange
{
    public class SaveFileTableParams
    {
        public IAdapter Target { get; set; }
        public IReportSource Source { get; set; }
        public bool IsView { get; set; }
    }

    public class SaveFileTableResult
    {
        public IAdapter Target { get; set; }
        public bool IsView { get; set; }
    }


    public class SaveFileTableAction : IAsynAction<SaveFileTableParams, SaveFileTableResult>
    {

        #region Public Methords

        public void Initialise(Monitor<SaveFileTableParams, SaveFileTableResult> monitor)
        {
            //No Action;
        }

        public void Execute(Monitor<SaveFileTableParams, SaveFileTableResult> monitor)
        {

            IReportSource source = monitor.Parameter.Source;

            ITarget target = monitor.Parameter.Target.CreateTarget();

            int rowIndex = 0;

            monitor.SetMessageTemplate("Saving row <%TaskPosition%>");
            monitor.Initialise(source.Rows.Count);
            try
            {
                target.Open(source.Columns);

                // Ends after the last row, or as soon as monitor.Running turns false, which leaves
                // the later rows unwritten.
                while (rowIndex < source.Rows.Count && monitor.Running)
                {
                    target.WriteRow(source.Columns, source.Rows[rowIndex]);
                    rowIndex++;
                    // Reported after the increment, so it counts rows written: with 3 rows it
                    // reports 1, 2, 3, which matches the total given to Initialise.
                    monitor.UpdateProgress(rowIndex);
                }

                // Passes monitor.Running, which is false if the loop ended because the monitor
                // stopped.
                target.Close(source.Columns, monitor.Running);

            }
            catch (Exception)
            {
                if (target != null)
                    target.Close(source.Columns, false);
                // Rethrown after closing, so no result is set when a write fails.
                throw;
            }


            monitor.Result = new SaveFileTableResult()
            {
                Target = monitor.Parameter.Target,
                IsView = monitor.Parameter.IsView
            };

            monitor.SetMessageTemplate("Saved");
        }


        public void Abandon()
        {
            //No Action;
        }

        #endregion Public Methords

    }
}
