/*
 * Service contract with three bool-returning members, each taking a file name string.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.WPFGUI.Services.Contract
{
    public interface IDocumentContainer : IService
    {
        bool CanOpenDocument(string strFileName);

        bool HasDocument(string strFileName);

        bool OpenDocument(string strFileName);
    }
}
