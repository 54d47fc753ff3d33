/*
 * View model that holds the link text for the open-link dialog. It also gives the validity check
 * and the reset used by the dialog's Close command handlers.
 */
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.Core.WPFGUI.Areas.OpenLink.ViewModel
{
    public class OpenLinkDialogModel : BaseViewModel
    {
        #region Fields

        private string _strLink;

        #endregion Fields

        #region Constructors

        public OpenLinkDialogModel()
        {
        }

        #endregion Constructors

        #region Properties

        public string Link
        {
            get { return _strLink; }
            set { SetAndNotify(ref _strLink, value); }
        }

        #endregion Properties

        #region Methods

        public bool LinkIsValid()
        {
            return URLHelper.IsValidURL(_strLink);
        }

        public void LinkReset()
        {
            // Writes the field directly, so the Link setter and its SetAndNotify call are skipped.
            _strLink = string.Empty;
        }

        #endregion Methods
    }
}
