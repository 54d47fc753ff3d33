namespace WelmeLio.Windows.COMWrapper.Outlook.Constant
{
    /*
     * Outlook Constants Enumeration
     */
    public enum OlItemType
    {
        /// <summary>
        /// Only the mail item is declared; it must stay 0 to match the host's constant.
        /// </summary>
        olMailItem = 0
    }
}
