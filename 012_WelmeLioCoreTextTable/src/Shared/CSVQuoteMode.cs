namespace WelmeLio.Core.TextTable.Shared
{
    /// <summary>
    /// When a written CSV value is surrounded by the field quotes; the first two keep the values
    /// of the older true/false setting.
    /// </summary>
    public enum CSVQuoteMode
    {
        AsNeeded = 0,
        Always = 1,
        Never = 2,
        AlwaysNonEmpty = 3
    }
}
