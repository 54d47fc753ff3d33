namespace WelmeLio.Windows.COMWrapper.Excel.Constant
{
    /*
     * Excel Constants Enumeration
     * https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.excel?view=excel-pia
     */
    public enum XlApplicationInternational
    {
        /// <summary>
        /// Each asks Application.International for the letter the installed language uses in
        /// date and time number formats; the values are the host's constants.
        /// </summary>
        xlYearCode = 19,
        xlMonthCode = 20,
        xlDayCode = 21,
        xlHourCode = 22,
        xlMinuteCode = 23,
        xlSecondCode = 24
    }
}
