namespace WelmeLio.ApplicationCore.Forms.Instance
  {
  /// <summary>
  /// The first running copy, which takes the commands of later copies. A result of 0 means the
  /// command could not be taken yet, and InstanceMaster tries again.
  /// </summary>
  internal interface IRunningInstance
    {
    int StartNewInstance(RemoteCommand remoteCommand);
    }
  }
