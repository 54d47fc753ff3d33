using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls
{
    /// <summary>
    /// Shows short messages in a fading MessagePopupForm, placed below the anchor control (or the
    /// mouse pointer when there is none) and kept inside the screen's working area.
    /// </summary>
    public class MessagePopup
    {
        private Control _ctlAnchor;
        /// <summary>
        /// Zero keeps a popup open until it is clicked or loses focus.
        /// </summary>
        private TimeSpan _tsLifeSpan = TimeSpan.Zero;

        public MessagePopup()
        {
        }

        public MessagePopup(Control ctlAnchor)
        {
            _ctlAnchor = ctlAnchor;
        }

        public Control Anchor
        {
            get { return _ctlAnchor; }
            set { _ctlAnchor = value; }
        }

        public TimeSpan LifeSpan
        {
            get { return _tsLifeSpan; }
            set { _tsLifeSpan = value; }
        }

        public void Show(string strPrompt)
        {
            Show(strPrompt, string.Empty, MessageBoxIcon.None);
        }

        public void Show(string strPrompt, string strCaption, MessageBoxIcon iconDisplay)
        {
            MessagePopupForm frmPopup = new MessagePopupForm(this);

            frmPopup.Caption = strCaption;
            frmPopup.DisplayIcon = iconDisplay;
            frmPopup.Text = strPrompt;

            frmPopup.Show(_ctlAnchor?.FindForm());
        }

        internal Point CalculatePosition(Size szPopup)
        {
            Point ptAt = _ctlAnchor != null
                ? _ctlAnchor.PointToScreen(new Point(0, _ctlAnchor.Height))
                : Cursor.Position;
            Rectangle rcArea = Screen.FromPoint(ptAt).WorkingArea;

            int intX = Math.Max(rcArea.Left, Math.Min(ptAt.X, rcArea.Right - szPopup.Width));
            int intY = Math.Max(rcArea.Top, Math.Min(ptAt.Y, rcArea.Bottom - szPopup.Height));

            return new Point(intX, intY);
        }
    }
}
