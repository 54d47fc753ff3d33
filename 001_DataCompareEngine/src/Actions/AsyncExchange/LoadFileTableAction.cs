/*
 * Reads all rows from the adapter's source into an in-memory Table built from the source schema,
 * reporting progress row by row. It returns the table together with the adapter's configuration.
 * If the monitor stops running, the rows already read are kept.
 */
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DataCompare.Engine.Actions.AsyncExchange
{
    public class LoadFileTableParams
    {
        public IAdapter Source { get; set; } = null!;
    }

    public class LoadFileTableResult
    {
        public Table Result { get; set; } = null!;
        public IConfiguration Configuration { get; set; } = null!;
    }

    public class LoadFileTableAction : IAsynAction<LoadFileTableParams, LoadFileTableResult>
    {
        public void Initialise(Monitor<LoadFileTableParams, LoadFileTableResult> monitor)
        {
        }

        public void Execute(Monitor<LoadFileTableParams, LoadFileTableResult> monitor)
        {
            monitor.SetMessageTemplate("Loading row <%TaskPosition%>");
            int index = 0;
            Table local;
            // The source is disposed at the end of this block, before the result is built; the
            // table outlives it.
            using (ISource source = monitor.Parameter.Source.CreateSource())
            {
                var columnsSource = source.OpenSchema();
                local = new(columnsSource);
                List<string>? rowContainer;
                while ((rowContainer = source.FetchRowText()) != null && monitor.Running)
                {
                    var row = local.CreateRow();
                    local.Rows.Add(row);
                    // Cells beyond the column count are dropped, and a short row leaves its
                    // trailing columns unset. Example: 5 columns and a 3-cell row sets only the
                    // first 3.
                    int copyCount = Math.Min(local.Columns.Count, rowContainer.Count);
                    for (int indexCopy = 0; indexCopy < copyCount; indexCopy++)
                    {
                        var column = columnsSource[indexCopy];
                        row[column] = rowContainer[indexCopy];
                    }
                    index++;
                    // No total is set, so progress is just the count of rows read so far, which
                    // the message shows as a row number.
                    monitor.UpdateProgress(index);
                }
            }
            monitor.Result = new LoadFileTableResult
            {
                Result = local,
                Configuration = monitor.Parameter.Source.Configuration,
            };
            monitor.SetMessageTemplate("Loaded");
        }

        public void Abandon()
        {
        }
    }
}
