namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Interface
{
    /// <summary>
    /// Contract for an object that wants to participate in handling dropped files.
    /// </summary>
    public interface IFileDropHandler
    {
        /// <summary>
        /// Lets this node claim any subset of <paramref name="paths"/> and handle
        /// it (open, import, etc.); the returned array contains the paths that
        /// were NOT claimed and should be offered to the next handler in the chain.
        /// </summary>
        /// <param name="paths">The paths to evaluate.</param>
        /// <returns>The unclaimed remainder.</returns>
        string[] OfferFiles(string[] paths);
    }
}
