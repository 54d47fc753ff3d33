namespace WelmeLio.ApplicationCore.WPF.Banner.Interfaces
{
    /// <summary>
    /// Marks a window that carries the licence banner (free, evaluation or lite) for its mode.
    /// </summary>
    public interface IBannerWindow
    {
    }
}
