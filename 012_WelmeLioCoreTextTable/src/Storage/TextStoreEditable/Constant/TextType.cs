namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant
{
    /// <summary>
    /// Specifies the text type of the cell.
    /// </summary>
    public enum TextType 
    {
        /// <summary>Value is text</summary>
        Text, 

        /// <summary>Value is a time</summary>
        Time, 

        /// <summary>Value is a date</summary>
        Date, 

        /// <summary>Value is a date and time</summary>
        DateTime, 

        /// <summary>Value is a number</summary>
        Number, 

        /// <summary>Value is a decimal number</summary>
        Decimal,

        /// <summary>Value is a true/false value</summary>
        Boolean
    }

}
