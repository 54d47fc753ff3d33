namespace DataApp.Shared.Engine.Scripting.Token.Model
{
    /// <summary>
    /// Tokens of the current column; Index starts at 1.
    /// </summary>
    public class ColumnPresenter
    {
        public int Index { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
