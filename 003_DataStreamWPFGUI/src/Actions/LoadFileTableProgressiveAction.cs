/*
 * Loads a table source into a shared packet queue, block by block, while a consumer drains it.
 * Execute opens the source, publishes its schema to the target, and then reads rows into
 * preallocated packets. It pushes each full packet and fires the row callback. Reading pauses
 * while too many blocks are queued. A final partial packet is trimmed and pushed only while the
 * monitor is still running, and the elapsed time and cell count are reported as the result.
 */
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.InputStream;

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

using System;
using System.ComponentModel;

namespace DataStream.WPFGUI.Actions;

/// <summary>
/// Inputs for one load: the adapter to read, the queue that receives packets, and a callback run
/// after each pushed block.
/// </summary>
public class LoadFileTableProgressiveParams
{
	public IAdapter Source { get; set; }
	// --
	public CellPacketQueue Target { get; set; }
	// --
	public Action<ITracker> CallbackRowUpdate { get; set; }
}

/// <summary>
/// Outcome of a load; CellCount is the number of cell values stored, not rows.
/// </summary>
public class LoadFileTableProgressiveResult
{
	public IConfiguration Configuration { get; set; }
	// --
	public TimeSpan LoadTime { get; set; }
	public UInt64 CellCount { get; set; }
}

[DisplayName("File Load")]
public class LoadFileTableProgressiveAction
	: IAsynAction<LoadFileTableProgressiveParams, LoadFileTableProgressiveResult>
{
	/// <summary>
	/// Target number of cells per packet; dividing it by the column count gives the rows per
	/// packet.
	/// </summary>
	private const Int32
		BLOCK_CELL_COUNT = 10_000;
	// --
	public void Initialise(Monitor<LoadFileTableProgressiveParams, LoadFileTableProgressiveResult> monitor)
	{
		// --
	}

	/// <summary>
	/// Runs on the worker; nothing is read when the schema has no columns, and the result then
	/// reports zero cells.
	/// </summary>
	public void Execute(Monitor<LoadFileTableProgressiveParams, LoadFileTableProgressiveResult> monitor)
	{
		var tracker = monitor.ResolveTracker();
		var callbackRowUpdate = monitor.Parameter.CallbackRowUpdate;
		var startTime = DateTime.Now;
		UInt64 countCell = 0;
		// --
		using(var lexer = monitor.Parameter.Source.CreateSource()) {
			var target = monitor.Parameter.Target;
			// --
			var schemaColumns = lexer.OpenSchema();
			target.SchemaColumns = schemaColumns;
			// --
			var columnCount = schemaColumns.Count;
			// The number of extra fills to preallocate in the packet.
			if(columnCount > 0) {
				// Rows per packet, clamped to 10..500: 4 columns gives 2500, so 500; 200 columns
				// gives 50; 2000 columns gives 5, so 10.
				var rowFillCount = BLOCK_CELL_COUNT / columnCount;
				rowFillCount = Math.Max(rowFillCount, 10);
				rowFillCount = Math.Min(rowFillCount, 500);
				//
				var checkBlockSpace = (rowFillCount / 10);
				// Queue depth allowed before reading pauses: 500 rows per packet gives 50; 50 rows
				// per packet gives 5, raised to 10.
				checkBlockSpace = Math.Max(checkBlockSpace, 10);
				// --
				var iCountCell = 0;
				var iSpare = 0;
				var iBlockCount = 0;
				var iBlockIndex = 0;
				// The first packet is numbered 0; later packets take the running block count so
				// the queue can order them.
				var cellPacket = target.CreatePacket(iBlockCount, columnCount, rowFillCount);
				// --
				if(lexer.Size > 0) {
					// A known size allows a percentage; otherwise only a plain message is shown
					// and progress is never initialised.
					monitor.SetMessageTemplate("Loading <%TaskPosition%>%");
					monitor.Initialise(100);
				}
				else {
					monitor.SetMessageTemplate("Loading...");
				}
				try {
					var itemCells = lexer.FetchRowText();
					while(itemCells != null) {
						if(!monitor.Running)
							break;
						// We save off the memory to reduce allocations.
						cellPacket.CheckSize(iBlockIndex + itemCells.Count + 1);
						// Each row is stored flat as its cell count followed by its cells, so the
						// reader can split rows without a separate index; CheckSize reserves the
						// count slot plus the cells.
						cellPacket.Store[iBlockIndex] = itemCells.Count;
						iBlockIndex++;
						for(int scanCells = 0; scanCells < itemCells.Count; scanCells++) {
							cellPacket.Store[iBlockIndex] = itemCells[scanCells];
							iBlockIndex++;
							// --
							countCell++;
						}
						// Flush the block.
						if(++iCountCell >= rowFillCount) {
							// A full packet is handed off and a fresh one is made for the next
							// block, so the pushed packet is not written again here.
							target.PushBlock(cellPacket);
							// --
							callbackRowUpdate.Invoke(tracker);
							// --
							iCountCell = 0;
							iBlockCount++;
							// To make sure we have enough room.
							columnCount = Math.Max(columnCount, itemCells.Count);
							// The column count only grows, so a wider row seen earlier gives later
							// packets room for it.
							cellPacket = target.CreatePacket(iBlockCount, columnCount, rowFillCount);
							iBlockIndex = 0;
							//
							if((iBlockCount % 1000) == 0)
								GC.Collect(2, GCCollectionMode.Forced, false, false);
						}
						iSpare++;
						if(iSpare >= 5000)
							break;
						//
						if((lexer.Position > 0) && (lexer.Size > 0)) {
							// Decimal math avoids overflow and early truncation: position 250 of
							// size 1000 gives 25.
							var progressFraction = (Int32)(System.Convert.ToDecimal(lexer.Position) / System.Convert.ToDecimal(lexer.Size) * 100.0M);
							// After this update, reading waits in 15 ms steps while the queue
							// holds more than checkBlockSpace blocks, so a stalled consumer stalls
							// the load.
							monitor.UpdateProgress(progressFraction);
						}
						// Throttle the reading.
						while(target.BlockCount > checkBlockSpace)
							System.Threading.Thread.Sleep(15);
						// --
						itemCells = lexer.FetchRowText();
					}
				}
				finally {
					// Also runs after an exception or a cancel; a cancelled load drops its partial
					// packet, and Trim cuts the packet to the rows actually filled.
					if((iCountCell > 0) && (monitor.Running)) {
						cellPacket.Trim(iCountCell);
						target.PushBlock(cellPacket);
						callbackRowUpdate.Invoke(tracker);
					}
					// --
				}
			}
		}
		// --
		monitor.Result = new LoadFileTableProgressiveResult() {
			Configuration = monitor.Parameter.Source.Configuration,
			LoadTime = DateTime.Now - startTime,
			CellCount = countCell
		};
		// --
		monitor.SetMessageTemplate("Loaded");
	}

	public void Abandon()
	{
		// --
	}
}
