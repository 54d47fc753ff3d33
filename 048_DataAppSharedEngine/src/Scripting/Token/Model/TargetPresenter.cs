namespace DataApp.Shared.Engine.Scripting.Token.Model
{
    /// <summary>
    /// Tokens of the target being written, for example &lt;%Target.ContainerID%&gt;.
    /// </summary>
    public class TargetPresenter
    {
        public string ContainerID { get; set; } = string.Empty;
        public string FormatID { get; set; } = string.Empty;
    }
}
