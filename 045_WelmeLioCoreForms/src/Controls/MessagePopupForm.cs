/*
 * Shows a borderless, rounded popup that sizes itself to its caption and message text, fades in,
 * can close itself after a set lifetime, and fades out on a click or loss of focus. The owning
 * MessagePopup supplies the screen position through CalculatePosition and the lifetime through
 * LifeSpan, and the form reads both when it loads. UpdateSize measures the text to pick a
 * landscape-shaped width and stores the caption height, which OnPaint later uses to lay out the
 * icon, caption and body. The timDisplay timer, ticking every 50 ms, drives the fade in, the
 * expiry check and the fade out, and the _bClosing flag decides which of these a tick performs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls
{
    /// <summary>
    /// Hidden popup form that is used for displaying messages.
    /// </summary>
    public class MessagePopupForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        #region Private Fields
        /// <summary>
        /// Supplies position and lifetime; OnLoad and CalculateTimeOfDeath dereference it, so it
        /// must be non-null before the form loads.
        /// </summary>
        private MessagePopup _mpController;
        private Timer timDisplay;
        /// <summary>
        /// Time at which the popup starts closing; DateTime.MaxValue means no expiry, which lets
        /// the tick handler stop the timer once the fade in is done.
        /// </summary>
        private DateTime _dtDeath = DateTime.MaxValue;
        /// <summary>
        /// Once true, every tick lowers opacity instead of raising it; nothing here sets it back to
        /// false.
        /// </summary>
        private bool _bClosing = false;
        /// <summary>
        /// The amount of pixels to use to round the corners
        /// </summary>
        private int _intRounding = 8;
        /// <summary>
        /// Does not include Icon
        /// </summary>
        private int _intCaptionHeight;
        /// <summary>
        /// Opacity at which the fade in stops, so a fully shown popup stays slightly see-through.
        /// </summary>
        private double _dblFullOpacity = 0.8;
        private MessageBoxIcon _iconDisplay;
        private string _strCaption = string.Empty;
        /// <summary>
        /// Padding in pixels around the edges and between the icon, caption and body.
        /// </summary>
        private int _intBorder = 6;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MessagePopupForm" /> class.
        /// </summary>
        internal MessagePopupForm(MessagePopup mpController)
        {
            _mpController = mpController;

            InitializeComponent();
        }
        #endregion

        #region Public Properties
        internal string Caption
        {
            get
            {
                return _strCaption;
            }
            set
            {
                _strCaption = value;
                // The caption's width and wrapped height feed the form size, so the form is
                // measured again.
                UpdateSize();
            }
        }

        internal MessageBoxIcon DisplayIcon
        {
            get
            {
                return _iconDisplay;
            }
            set
            {
                _iconDisplay = value;
                // A visible icon adds a 32 px column plus a border to the width in UpdateSize, so
                // the size is recomputed.
                UpdateSize();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The size must be set before the position because CalculatePosition places the popup from
        /// its size; opacity starts at 0 so the timer enabled below fades it in.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Update the size of the window
            this.UpdateSize();

            // Set the position of the popup
            this.Location = this._mpController.CalculatePosition(this.Size);

            // Grap the mouse on open
            this.Capture = true;

            // Start hidden
            this.Opacity = 0;

            // Time to process?
            this.timDisplay.Enabled = true;

            // The timer is already running from the line above; this only sets when the popup
            // expires.
            this.CalculateTimeOfDeath();

            base.OnLoad(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Text holds the body message, so any change can alter the required width and height.
            this.UpdateSize();

            base.OnTextChanged(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Don't keep the old regions around
            if (this.Region != null)
            {
                // The old region is disposed before it is replaced so each resize does not leave a
                // region behind.
                this.Region.Dispose();
            }

            // Create a rounded rectangle region for the form
            this.Region = new Region(this.CreateRoundRectangle(0, 0, this.Width, this.Height, this._intRounding + 1));
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Calculate and set desired render options
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            // High-quality smoothing makes the curved outline drawn below anti-aliased.
            e.Graphics.InterpolationMode = InterpolationMode.High;

            // Fill in client area
            using (SolidBrush b = new SolidBrush(this.BackColor))
            {
                e.Graphics.FillRectangle(b, this.ClientRectangle);
            }

            // Calculate the outline path
            using (GraphicsPath path = this.CreateRoundRectangle(0, 0, this.Width - 1, this.Height - 1, this._intRounding))
            {
                // Draw around outside edge
                using (Pen p = new Pen(ControlPaint.DarkDark(this.BackColor)))
                {
                    // The outline path uses Width-1 and Height-1, so the pen's right and bottom
                    // pixels still fall inside the form.
                    e.Graphics.DrawPath(p, path);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Icon icMessageIcon = null;
            // intX and intY act as a layout cursor that moves right past the icon and down past
            // the caption.
            int intX = this._intBorder;
            int intY = this._intBorder;
            RectangleF rect;
            rect = new RectangleF();

            // Calculate desired render options
            e.Graphics.CompositingMode = CompositingMode.SourceOver;
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

            // Only these four icon kinds map to a system icon; any other value, including None,
            // leaves the icon null and draws none.
            switch (this._iconDisplay)
            {
                case MessageBoxIcon.Information:
                    icMessageIcon = System.Drawing.SystemIcons.Asterisk;
                    break;
                case MessageBoxIcon.Error:
                    icMessageIcon = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxIcon.Warning:
                    icMessageIcon = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxIcon.Question:
                    icMessageIcon = System.Drawing.SystemIcons.Question;
                    break;
                default:
                    break;

            }

            if (icMessageIcon != null)
            {
                e.Graphics.DrawIcon(icMessageIcon, intX, intY);
                // The system icon is treated as 32 px wide; with a border of 6 the text then
                // starts at x = 6 + 32 + 6 = 44.
                intX += 32;
                intX += this._intBorder;
            }

            // Draw the caption
            using (Brush seBrush = new SolidBrush(this.ForeColor))
            {
                StringFormat sfFormat = new StringFormat(StringFormatFlags.FitBlackBox);

                // The caption is drawn bold and centred, on the same row as the icon, in a box
                // whose height UpdateSize stored.
                if (!string.IsNullOrEmpty(this._strCaption))
                {
                    using (Font fBold = new Font(this.Font, FontStyle.Bold))
                    {
                        sfFormat.Alignment = StringAlignment.Center;
                        sfFormat.Trimming = StringTrimming.None;

                        rect.X = intX;
                        rect.Y = intY;
                        // Gives a right side border
                        rect.Width = this.Width - intX - this._intBorder;
                        rect.Height = this._intCaptionHeight;
                        e.Graphics.DrawString(this._strCaption, fBold, seBrush, rect, sfFormat);

                        // The body starts below the caption; with a border of 6 and a caption
                        // height of 15 it begins at y = 6 + 15 + 6 = 27.
                        intY += this._intCaptionHeight;
                        intY += this._intBorder;
                    }
                }

                if(!string.IsNullOrEmpty(base.Text)) {
                    sfFormat.Alignment = StringAlignment.Near;
                    sfFormat.Trimming = StringTrimming.None;

                    rect.X = intX;
                    rect.Y = intY;
                    // Gives a right side border
                    rect.Width = this.Width - intX - this._intBorder;
                    
                    // The body gets all the remaining height down to the bottom border.
                    rect.Height = this.Height - intY - this._intBorder;

                    e.Graphics.DrawString(Text, Font, seBrush, rect);
                }
            }

            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any mouse press starts the fade out; the timer is turned on again because it may
            // have stopped after a fade in with no lifetime.
            this._bClosing = true;
            this.timDisplay.Enabled = true;

            base.OnMouseDown(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus dismisses the popup the same way as a click.
            this._bClosing = true;
            this.timDisplay.Enabled = true;

            base.OnLostFocus(e);
        }

        /// <summary>
        /// While closing, each tick subtracts 0.25 until opacity is no longer above 0, and only the
        /// next tick closes the form; otherwise opacity rises by 0.2 per tick up to the full value.
        /// </summary>
        private void timDisplay_Tick(object sender, EventArgs e)
        {
            if (this._bClosing)
            {
                if (this.Opacity > 0)
                {
                    this.Opacity -= 0.25;
                }
                else
                {
                    this.Opacity = 0;
                    this.timDisplay.Enabled = false;
                    this.Close();
                }
            }
            else
            {
                // Fade in
                if (this.Opacity < this._dblFullOpacity)
                {
                    // Math.Min caps the step so opacity never goes beyond the full value.
                    this.Opacity = Math.Min(this.Opacity + 0.2, this._dblFullOpacity);
                }
                else
                {
                    this.Opacity = this._dblFullOpacity;

                    // Should we even process the death counter
                    if (this._dtDeath < DateTime.MaxValue)
                    {
                        // Expiry is only checked once the fade in has finished; setting the flag
                        // makes the next tick begin the fade out.
                        if (DateTime.Now >= this._dtDeath)
                        {
                            // Close me
                            this._bClosing = true;
                        }
                    }
                    else
                    {
                        // With no lifetime there is nothing left to time, so the timer stops until
                        // a click or focus loss restarts it.
                        this.timDisplay.Enabled = false;
                    }
                }
            }
        }

        private void CalculateTimeOfDeath()
        {
            // A zero LifeSpan means the popup stays until it is dismissed; otherwise the lifetime
            // is counted from load, so the fade in time is part of it.
            if (this._mpController.LifeSpan != TimeSpan.Zero)
            {
                this._dtDeath = DateTime.Now + this._mpController.LifeSpan;
                this.timDisplay.Enabled = true;
            }
            else
            {
                this._dtDeath = DateTime.MaxValue;
            }
        }

        private void UpdateSize()
        {
            string strwCaption = string.IsNullOrEmpty(this._strCaption) ? string.Empty : this._strCaption;
            string strwPrompt = string.IsNullOrEmpty(Text) ? string.Empty : Text;

            using (Graphics gr = CreateGraphics()) 
            {
                SizeF szCaption;
                SizeF szPrompt;
                int intNewWidth;
                int intNewHeight;
                using (Font fBold = new Font(this.Font, FontStyle.Bold))
                {
                    szCaption = gr.MeasureString(strwCaption, fBold);
                    szPrompt = gr.MeasureString(strwPrompt, this.Font);
                     
                    int intWidth;
                    // With no caption the starting width is a third of the body's single-line
                    // width; with a caption it is the caption's width, so the caption fits on one
                    // line.
                    if (szCaption.IsEmpty)
                    {
                        intWidth = (int)(szPrompt.Width / 3);
                    }
                    else
                    {
                        intWidth = (int)Math.Ceiling(szCaption.Width);
                    }

                    int intBestWidthGuess = intWidth;
                    // Resize the rectangle to try and create a landscape image
                    szPrompt = gr.MeasureString(strwPrompt, this.Font, intBestWidthGuess);

                    // The wrap width grows by a third of the starting width until height is at
                    // most half the width; for a start of 90 the widths tried are 90, 120, 150 and
                    // so on. Math.Max keeps each step at least 1 px when the starting width is
                    // under 3.
                    while ((szPrompt.Height / szPrompt.Width) > 0.5)
                    {
                        intBestWidthGuess += Math.Max(1, intWidth / 3);
                        szPrompt = gr.MeasureString(strwPrompt, this.Font, intBestWidthGuess);
                    }

                    // The caption is measured again at the final width because it may now wrap
                    // onto more lines.
                    szCaption = gr.MeasureString(strwCaption, fBold, intBestWidthGuess);
                    this._intCaptionHeight = (int)szCaption.Height;

                    // Update the size of the form
                    intNewWidth = intBestWidthGuess + (2 * this._intBorder);
                    if (this._iconDisplay != MessageBoxIcon.None)
                    {
                        intNewWidth += 32 + this._intBorder;
                    }

                    // Height stacks a top border and then each part with its own following border;
                    // a part whose measured height is zero adds nothing.
                    intNewHeight = this._intBorder;

                    if (szCaption.Height > 0)
                    {
                        intNewHeight += (int)szCaption.Height + this._intBorder;
                    }

                    if (szPrompt.Height > 0)
                    {
                        intNewHeight += (int)szPrompt.Height + this._intBorder;
                    }
                }
                // Setting Size raises OnResize, which rebuilds the rounded region for the new
                // bounds.
                Size = new Size(intNewWidth, intNewHeight);
            }
        }

        /// <summary>
        /// Builds a closed outline with straight edges joined by quarter-circle arcs of diameter 2
        /// × radius, starting at the top edge and running clockwise around the corners.
        /// </summary>
        private GraphicsPath CreateRoundRectangle(float h, float v, float width, float height, float radius)
        {
            GraphicsPath gp = new GraphicsPath();

            gp.AddLine(h + radius, v, h + width - radius * 2, v);
            gp.AddArc(h + width - radius * 2, v, radius * 2, radius * 2, 270, 90);
            gp.AddLine(h + width, v + radius, h + width, v + height - radius * 2);
            gp.AddArc(h + width - radius * 2, v + height - radius * 2, radius * 2, radius * 2, 0, 90);
            gp.AddLine(h + width - radius * 2, v + height, h + radius, v + height);
            gp.AddArc(h, v + height - radius * 2, radius * 2, radius * 2, 90, 90);
            gp.AddLine(h, v + height - radius * 2, h, v + radius);
            gp.AddArc(h, v, radius * 2, radius * 2, 180, 90);
            gp.CloseFigure();

            return gp;
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the display timer, so disposing it also frees the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timDisplay = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timDisplay
            // 
            this.timDisplay.Interval = 50;
            this.timDisplay.Tick += new System.EventHandler(this.timDisplay_Tick);
            // 
            // MessagePopupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(339, 172);
            this.ControlBox = false;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessagePopupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "MessagePopupForm";
            this.TransparencyKey = System.Drawing.Color.Fuchsia;
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
