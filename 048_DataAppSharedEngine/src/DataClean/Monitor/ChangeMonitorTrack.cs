namespace DataApp.Shared.Engine.DataClean.Monitor
{
    public class ChangeMonitorTrack
    {
    }
}
