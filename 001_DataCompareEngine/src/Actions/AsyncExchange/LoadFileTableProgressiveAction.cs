/*
 * Streams a source's rows into a CellPacketQueue in packets, so a consumer can use the rows while
 * loading continues. Each row is written into the packet's flat store as its cell count followed
 * by its cells. When a packet holds its row quota, it is pushed, the row-update callback fires and
 * a fresh packet is created. The loader pauses while the queue holds more than a buffer of
 * packets, and rethrows any error the receiver reports. The result records the configuration, the
 * elapsed time and the total number of cells read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using DataCompare.Engine.Actions.Interface;

using DataApp.Shared.Engine.InputStream;
using DataApp.Shared.Engine.ExchangeEdit.Interface;

namespace DataCompare.Engine.Actions.AsyncExchange
{
    [DisplayName("File Load")]
    public class LoadFileTableProgressiveAction : IAsynAction<LoadFileTableProgressiveParams, LoadFileTableProgressiveResult>
    {

        /// <summary>
        /// Target number of cells per packet; the row quota is derived from it and the schema
        /// width.
        /// </summary>
        private const int BLOCK_CELL_COUNT = 10000;

        #region Public Methords

        public void Initialise(Monitor<LoadFileTableProgressiveParams, LoadFileTableProgressiveResult> monitor)
        {
            //No Action;
        }

        public void Execute(Monitor<LoadFileTableProgressiveParams, LoadFileTableProgressiveResult> monitor)
        {

            ITracker tracker = monitor.ResolveTracker();
            Action<ITracker> actCallback = monitor.Parameter.CallbackRowUpdate;
            DateTime loadStart = DateTime.Now;
            ulong cellCount = 0;

            using (ISource source = monitor.Parameter.Source.CreateSource())
            {
                var columns = source.OpenSchema();

                // The target gets the schema before the first packet is created.
                monitor.Parameter.Target.SchemaColumns = columns;

                int blockColumnCount = columns.Count;

                // With no schema columns nothing is read, and the result reports zero cells.
                if (blockColumnCount > 0)
                {

                    // The row quota per packet is 10000 divided by the column count, clamped to
                    // 10..500. Example: 40 columns gives 250 rows; 4 columns gives 2500, capped to
                    // 500; 2000 columns gives 5, raised to 10.
                    int blockRowCount = BLOCK_CELL_COUNT / blockColumnCount;
                    blockRowCount = Math.Max(blockRowCount, 10);
                    blockRowCount = Math.Min(blockRowCount, 500);

                    // Packets allowed to wait in the queue: a tenth of the row quota, at least 10.
                    // A 250-row quota gives 25, a 10-row quota gives 10.
                    int buffer = blockRowCount / 10;

                    buffer = Math.Max(buffer, 10);

                    int blockId = 0;
                    int cellPos = 0;

                    var block = monitor.Parameter.Target.CreatePacket(blockId, blockColumnCount, blockRowCount);

                    int sourceRow = 0;
                    int blockIdCounter = 0;
                    int blockPos = 0;
                    List<String> lstRow;

                    // A zero Size means the length is unknown, so no percentage is shown.
                    if (source.Size > 0)
                    {
                        monitor.SetMessageTemplate("Loading <%TaskPosition%>%");
                        monitor.Initialise(100);
                    }
                    else
                    {
                        monitor.SetMessageTemplate("Loading...");
                    }

                    try
                    {
                        while ((lstRow = source.FetchRowText()) != null && monitor.Running)
                        {
                            sourceRow++;

                            // Makes room for the length prefix plus the cells. Example: a 3-cell
                            // row at position 8 needs 12 slots, the prefix at 8 and the cells at 9
                            // to 11. Each row keeps its own count, so rows wider or narrower than
                            // the schema are stored as read.
                            block.CheckSize(blockPos + lstRow.Count + 1);
                            block.Store[blockPos] = lstRow.Count;
                            blockPos++;

                            // Thrown inside the try, so the finally block below still runs as the
                            // exception leaves.
                            if (monitor.Parameter.Target.ReceiverError != null)
                                throw monitor.Parameter.Target.ReceiverError;

                            for (int cellIndex = 0; cellIndex < lstRow.Count; cellIndex++)
                            {
                                block.Store[blockPos] = lstRow[cellIndex];
                                blockPos++;
                                cellCount++;
                            }

                            // The packet holds its row quota, so it is pushed, the callback is
                            // notified, and the next packet starts with the following id.
                            if (sourceRow >= blockRowCount)
                            {
                                monitor.Parameter.Target.PushBlock(block);

                                actCallback.Invoke(tracker);

                                sourceRow = 0;
                                blockIdCounter++;

                                // The next packet is sized for the wider of the current width and
                                // this row's cell count.
                                blockColumnCount = Math.Max(blockColumnCount, lstRow.Count);
                                block = monitor.Parameter.Target.CreatePacket(blockIdCounter, blockColumnCount, blockRowCount);
                                blockPos = 0;


                                // Every 1000 packets, a forced, non-blocking, non-compacting
                                // generation-2 collection is requested.
                                if (blockIdCounter % 1000 == 0)
                                    GC.Collect(2, GCCollectionMode.Forced, false, false);
                            }

                            cellPos++;

                            // Percentage of the source read: Position 250 of Size 1000 gives 25.
                            if (source.Position > 0 && source.Size > 0)
                            {
                                // Let the window update
                                int progress = (int)(source.Position / (decimal)source.Size * 100);
                                monitor.UpdateProgress(progress);
                            }

                            // Back-pressure: the loader sleeps in 15 ms steps while more than
                            // buffer packets wait, so it stays no further ahead than the consumer
                            // drains.
                            while (monitor.Parameter.Target.BlockCount > buffer)
                                System.Threading.Thread.Sleep(15);
                        }
                    }
                    finally
                    {
                        // Pushes the partial last packet, trimmed to its row count, when the loop
                        // exits with rows pending and the monitor is still running, including an
                        // exit by exception.
                        if (sourceRow > 0 && monitor.Running)
                        {
                            block.Trim(sourceRow);
                            monitor.Parameter.Target.PushBlock(block);
                            actCallback.Invoke(tracker);
                        }
                    }


                }

            }


            // Built even after an early stop; LoadTime is wall-clock time since the start of
            // Execute.
            monitor.Result = new LoadFileTableProgressiveResult()
            {
                Configuration = monitor.Parameter.Source.Configuration,
                LoadTime = DateTime.Now - loadStart,
                CellCount = cellCount
            };

            monitor.SetMessageTemplate("Loaded");

        }


        public void Abandon()
        {
            //No Action;
        }

        #endregion Public Methords

    }

}
