namespace DataApp.Shared.Engine.Scripting.Token.Model
{
    /// <summary>
    /// Tokens of the target being written, for example {Target.Name}.
    /// </summary>
    public class TargetPresenter
    {
        public string ContainerID { get; set; } = string.Empty;
        public string FormatID { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
