namespace DataApp.Shared.Engine.Exchange.Model
{
    public class FileCleanPreview
    {
    }
}
