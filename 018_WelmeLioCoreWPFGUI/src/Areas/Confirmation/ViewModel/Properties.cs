namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.ViewModel
{
    /// <summary>
    /// Names of the confirmation view models' bound properties, for change notification.
    /// </summary>
    internal static class Properties
    {
        public const string IconType = "IconType";
        public const string Message = "Message";
        public const string ActionItems = "ActionItems";
        public const string ShowCancel = "ShowCancel";
    }
}
