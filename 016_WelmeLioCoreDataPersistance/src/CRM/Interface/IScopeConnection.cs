using WelmeLio.Core.Data.Dialect.Interface;
using System;

namespace WelmeLio.Core.Data.CRM.Interface
{
  /// <summary>
  /// Clone is declared here with the interface type, which hides the object-typed Clone of
  /// ICloneable.
  /// </summary>
  public interface IScopeConnection : ICloneable, IDisposable
  {
    string ConnectString { get; }
    IDataObjectFactory Factory { get; }

    /// <summary>
    /// Maintenance calls that run against the database behind ConnectString.
    /// </summary>
    void ExecuteCleanup();
    void CheckIntegrity();

    /// <summary>
    /// Enters a thread safe update wrapper that disposes its resources.
    /// </summary>
    /// <returns>IScopeInstance.</returns>
    IScopeInstance EnterUpdate();

    /// <summary>
    /// Enters a thread safe lock without any resource.
    /// </summary>
    /// <returns>IDisposable.</returns>
    IDisposable EnterLock();
    IScopeConnection Clone();
  }
}
