using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// Maps file names to MIME types for the application.
    /// </summary>
    public interface IAppMIMEService : IService
    {
        MIMETypeFileMap MimeTypes { get; }
    }
}
