/*
 * Contract for a window that starts processing an operation executor, given a source type and a
 * name, and returns the tracker of the queued task.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using DataApp.Shared.Engine.DataClean;
using DataTools.Engine.Operation.Interface;
using DataTools.WPFGUI.Model;
using System;

namespace DataTools.WPFGUI.WindowView.Main.Interface
{
  public interface IDocumentContainer
  {
    DataCleanTracker StartProcessing(Type typeSource, IOperationExecutor operationExecutor, String sourceName);
  }
}
