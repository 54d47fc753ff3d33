/*
 * Creates editor view models from views through a type-to-constructor map that is filled once in
 * the static constructor.
 */
using WelmeLio.Core.MVVM.Mapper;
using DataCompare.Engine.Document.DocumentView;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel;
using DataCompare.WPFGUI.WindowView.Main.Interface;

namespace DataCompare.WPFGUI.Mapper
{
    public static class DocumentViewMapper
    {
        private static readonly TypeToConstructorMapper s_objectMapJobToModel;

        static DocumentViewMapper()
        {
            s_objectMapJobToModel = new TypeToConstructorMapper();
            // Only DocumentViewMain is registered, mapped to PanelDocumentModel; other view types
            // have no constructor entry.
            s_objectMapJobToModel.Register<DocumentViewMain, PanelDocumentModel  >();
        }

        public static TViewModel CreateEditorViewModel<TView, TViewModel>(IPageCompare document, TView tView)
        {
            // The view is passed both as the lookup key and as a constructor argument after the
            // document.
            return s_objectMapJobToModel.Create<TView, TViewModel>(tView, document, tView);
        }
    }
}
