namespace WelmeLio.Core.WEB.ProxyManager.Constant
{
    /// <summary>
    /// Numeric values are fixed explicitly, so reordering members keeps stored values stable.
    /// </summary>
    public enum RotationType
    {
        Simple = 0,         // No rotation
        UsageCount = 1,     // Based on how many times the proxy has been fetched
        ErrorCount = 2,     // Based on how many times the proxy has returned an error
        Time = 3            // Based on how long the proxy has been in use
    }
}
