/*
 * Launches Word through COM and forwards visibility, screen updating, document access and quitting
 * to the Binder inherited from ComObject.
 */
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Word
{
    public class WordApplication : ComObject
    {
        /// <summary>
        /// When no Word ProgID is registered, GetTypeFromProgID returns null and CreateInstance
        /// throws ArgumentNullException.
        /// </summary>
        public WordApplication() : base(System.Activator.CreateInstance(System.Type.GetTypeFromProgID("Word.Application")))
        {
        }

        private Common.Application App => (Common.Application)CObject;

        public bool Visible
        {
            get => Binder.Visible;
            set => Binder.Visible = value;
        }
        public bool ScreenUpdating
        {
            get => Binder.ScreenUpdating;
            set => Binder.ScreenUpdating = value;
        }

        public WordDocumentCollection Documents => Wrap<WordDocumentCollection>(Binder.Documents);

        public void Quit() => Binder.Quit();
    }
}
