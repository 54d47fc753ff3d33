namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared
{
    /// <summary>
    /// One entry of a lookup: the text looked for and the text put in its place.
    /// </summary>
    public class LookupItem
    {
        public string Find { get; set; } = string.Empty;

        public string Replace { get; set; } = string.Empty;
    }
}
