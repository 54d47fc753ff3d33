namespace WelmeLio.Core.WPFGUI.Rendering
{
    /// <summary>
    /// Pixel rectangle whose Right and Bottom are inclusive.
    /// </summary>
    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public IntRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
