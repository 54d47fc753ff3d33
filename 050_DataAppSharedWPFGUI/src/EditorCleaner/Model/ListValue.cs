namespace DataApp.Shared.WPFGUI.EditorCleaner.Model
{
    /// <summary>
    /// One value of a list of plain values, as a grid row whose cell edits it.
    /// </summary>
    public class ListValue<T>
    {
        public ListValue()
        {
        }

        public ListValue(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
