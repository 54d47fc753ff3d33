/*
 * Service contract that opens a named file through a TViewModel type, which must both derive from
 * BaseViewModel and implement IDocumentContainer.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;

namespace WelmeLio.Core.WPFGUI.Services.Contract
{
    public interface IAppCoreGUIService : IService
    {
        bool OpenDocument<TViewModel>(string strFileName)
            where TViewModel : BaseViewModel, IDocumentContainer;
    }
}
