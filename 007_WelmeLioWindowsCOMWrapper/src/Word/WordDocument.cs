/*
 * Wraps a Word document COM object, forwarding activate, save, save-as, HTML export and close
 * calls to Binder.
 */
using WelmeLio.Windows.COMWrapper.Shared;
using WelmeLio.Windows.COMWrapper.Word.Constant;

namespace WelmeLio.Windows.COMWrapper.Word
{
    public class WordDocument : ComObject
    {
        public WordDocument(object com) : base(com) { }

        private Common.Document _wb => (Common.Document)CObject;

        public void Activate()
        {
            Binder.Activate();
        }
        public void Save()
        {
            Binder.Save();
        }
        public void SaveAs(string path)
        {
            Binder.SaveAs2(path);
        }
        public void SaveAsHTML(string path)
        {
            // The filtered HTML format drops Word-specific markup that the full HTML format keeps.
            Binder.SaveAs2(path, WdSaveFormat.wdFormatFilteredHTML);
        }
        /// <summary>
        /// With the default false, pending changes are discarded on close.
        /// </summary>
        public void Close(bool save = false)
        {
            Binder.Close(save);
        }
    }
}
