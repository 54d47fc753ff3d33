/*
 * An application message filter that turns key presses on the host form into command keys. Each
 * WM_KEYDOWN from a control on that form is combined with the current modifier keys and passed to
 * the parent SourceKeyCollection. A key that collection handles is swallowed before the focused
 * control sees it.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class KeyMessageFilter : IMessageFilter
    {
        #region Private Variables [3]

        private readonly Form _frmHost;
        private readonly SourceKeyCollection _scParent;

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;

        #endregion

        #region Contructors [1]

        public KeyMessageFilter(SourceKeyCollection scParent)
        {
            _scParent = scParent;
            // The host form is read once, here, so a later change to the broker's host form is not
            // seen.
            _frmHost = _scParent.Broker.HostForm;
        }

        #endregion

        #region Implemenation of IMessageFilter [1]

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN)
            {
                Control cntlSource = Control.FromHandle(m.HWnd);

                // FilterControl runs first and returns false for a null control, so FindForm is
                // never called on null.
                if ((FilterControl(cntlSource, ref m)) && (ReferenceEquals(_frmHost, cntlSource.FindForm())))
                {
                    // Example: Ctrl+S arrives with WParam S and yields Keys.S | Keys.Control.
                    Keys keyDown = ((Keys)m.WParam & Keys.KeyCode) | Control.ModifierKeys;

                    if (_scParent.ProcessKey(keyDown)) return true;
                }
            }

            return false;
        }

        #endregion

        #region Private Method [1]

        private bool FilterControl(Control cntlSource, ref Message m)
        {
            if (cntlSource == null) return false;

            if (cntlSource is TextBox txtSource)
            {
                Keys keyDown = (Keys)m.WParam & Keys.KeyCode;

                // Only a bare Ctrl bypasses the text box rules; Ctrl+Shift still goes through the
                // switch.
                if (Control.ModifierKeys == Keys.Control) return true;

                switch (keyDown)
                {
                    case Keys.Enter:
                        return !txtSource.AcceptsReturn;
                    case Keys.Back:
                    case Keys.Delete:
                        return false;
                }
            }

            return true;
        }

        #endregion
    }
}
