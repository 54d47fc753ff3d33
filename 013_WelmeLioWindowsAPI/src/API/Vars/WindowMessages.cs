/*
 * Gathers Win32 numbers for finding a window's small icon: the message, class index, stock icon ID
 * and load flags.
 */
namespace WelmeLio.Windows.API.API.Vars
{
    public static class WindowMessages
    {
        public const int WM_GETICON = 0x007F;
        public const int ICON_SMALL2 = 2;
        public const int GCL_HICONSM = -34;
        public const int IDI_APPLICATION = 32512;
        public const uint IMAGE_ICON = 1;
        public const uint LR_SHARED = 0x00008000;
    }
}
