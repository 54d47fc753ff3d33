namespace DataApp.Shared.WPFGUI.Helper
{
    public static class DropDownLists
    {
    }
}
