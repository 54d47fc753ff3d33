using WelmeLio.Core.Architecture;

namespace WelmeLio.ApplicationCore.WPF.Instance
{
    /// <summary>
    /// Holds a verb and its argument strings as one command.
    /// </summary>
    public class RemoteCommand
    {
        public string Verb { get; set; }
        public string[] Arguments { get; set; }
    }
}
