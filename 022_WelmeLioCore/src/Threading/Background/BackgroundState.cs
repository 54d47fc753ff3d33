using WelmeLio.Core.Threading.Model;

namespace WelmeLio.Core.Threading.Background
{
  /// <summary>
  /// Synchronised status holder that starts as Queued; comparisons such as "state &gt; Executing"
  /// depend on the member order below.
  /// </summary>
  public class BackgroundState : SyncState<BackgroundState.Status>
  {
    /// <summary>
    /// Describes the execution status of a backround task
    /// </summary>
    public enum Status
    {
      Queued,
      Executing,
      Complete,
      Abandoned,
      Error
    }

    public BackgroundState() : base(Status.Queued) {}
  }
}
