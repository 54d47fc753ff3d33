namespace DataCompare.Engine.Document.Events
{

    /// <summary>
    /// Responsible for delegate for DocumentChangeEventDelegate.
    /// </summary>
    /// <param name="sender">Marker who as the sender.</param>
    /// <param name="args">DocumentChangeEventArgs.</param>
    public delegate void DocumentChangeEventDelegate(DataDocument sender, DocumentChangeEventArgs args);

}
