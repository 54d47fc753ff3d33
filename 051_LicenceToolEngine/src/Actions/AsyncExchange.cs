/*
 * Runs ScanOperation's scan, store load, store and apply steps as background work through
 * Messenger.Start. Each start passes one string as the monitor's parameter, and the work sets the
 * monitor's result object. The caller's callback receives the tracker when done. The result
 * classes only carry what each step returns for that callback.
 */
using LicenceTool.Engine.Macro;
using LicenceTool.Engine.Model;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;
using static WelmeLio.Core.Architecture.Background;

namespace LicenceTool.Engine.Actions;

public class LocalScanResult
{
    public MachineRefEntity LocalMachine { get; set; }
}

public class StoredLoadResult
{
    /// <summary>
    /// The machines found in the store folder; ScanOperation returns an empty list when the folder
    /// does not exist.
    /// </summary>
    public IList<MachineRefEntity> LocalMachines { get; set; }
}

public class LocalStoreResult
{
    public MachineRefEntity LocalMachine { get; set; }
}

public class StoredApplyResult
{
}

/// <summary>
/// Starts the scan, store and apply operations on a background task; each calls back with its
/// tracker when done.
/// </summary>
public static class AsyncExchange
{
    public static ITracker<LocalScanResult> StartLocalScan(string programFiles, string programData, string userData,
        string companyPathName, Action<ITracker<LocalScanResult>> actComplete)
    {
        // Only companyPathName travels as the parameter; the three folder paths are captured by
        // the lambda.
        return Messenger.Start<string, LocalScanResult>(companyPathName,
            monitor => monitor.Result = new LocalScanResult
            {
                LocalMachine = ScanOperation.ScanLocal(programFiles, programData, userData, monitor.Parameter)
            },
            actComplete);
    }

    public static ITracker<StoredLoadResult> StartStoredLoad(string storePath, Action<ITracker<StoredLoadResult>> actComplete)
    {
        return Messenger.Start<string, StoredLoadResult>(storePath,
            monitor => monitor.Result = new StoredLoadResult { LocalMachines = ScanOperation.LoadStore(monitor.Parameter) },
            actComplete);
    }

    public static ITracker<LocalStoreResult> StartLocalStore(string programFiles, string programData, string userData,
        string companyPathName, string storePath, Action<ITracker<LocalStoreResult>> actComplete)
    {
        // The local scan and the copy into the store run in one background job; storePath is the
        // parameter, and the scan arguments are captured.
        return Messenger.Start<string, LocalStoreResult>(storePath,
            monitor => monitor.Result = new LocalStoreResult
            {
                LocalMachine = ScanOperation.StoreMachine(
                    ScanOperation.ScanLocal(programFiles, programData, userData, companyPathName), monitor.Parameter)
            },
            actComplete);
    }

    public static ITracker<StoredApplyResult> StartStoredApply(string storePath, Action<ITracker<StoredApplyResult>> actComplete)
    {
        return Messenger.Start<string, StoredApplyResult>(storePath,
            monitor =>
            {
                // ApplyStore returns nothing, and the empty result is set only after it returns,
                // so an exception thrown there leaves no result.
                ScanOperation.ApplyStore(monitor.Parameter);
                monitor.Result = new StoredApplyResult();
            },
            actComplete);
    }
}
