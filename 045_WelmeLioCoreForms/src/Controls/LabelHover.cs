/*
 * Draws a text label with a solid one-pixel border, and darkens the border and background while
 * the pointer is over it. Mouse moves set Capture to mark the hover state, and OnPaintBackground
 * reads Capture to choose normal or darkened colors. Each change of state calls Invalidate so the
 * new colors get painted.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.Rendering.ColorControl.Extensions;

namespace WelmeLio.Core.Forms.Controls
{
    public class LabelHover : Control
    {
        private IContainer components;
        /// <summary>
        /// Border color used as-is normally and darkened while the pointer is over the control.
        /// </summary>
        private Color _colBorderColor = Color.Black;

        public LabelHover()
        {
            InitializeComponent();

            // User painting with double buffering means the background and text come only from the
            // overrides below, and a resize always triggers a redraw.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color BorderColor
        {
            get { return _colBorderColor; }
            set
            {
                // Assigning the same color again skips the repaint.
                if (!Equals(_colBorderColor, value))
                {
                    _colBorderColor = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            var bounds = new Rectangle(0, 0, Width, Height);

            Color border, back;
            // Capture is set only while the pointer is inside, so it doubles as the hover flag;
            // both colors are darkened by the same 0.1 amount.
            if (Capture)
            {
                border = _colBorderColor.DarkenHSL(0.1);
                back = BackColor.DarkenHSL(0.1);
            }
            else
            {
                border = _colBorderColor;
                back = BackColor;
            }

            using (Brush bk = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(bk, bounds);
            }

            // The border is drawn after the fill so the fill cannot paint over it.
            ControlPaint.DrawBorder(e.Graphics, bounds, border, ButtonBorderStyle.Solid);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Text is vertically centered, left-aligned and uses the whole client area with no
            // inset for the border.
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.VerticalCenter);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Capturing the mouse keeps move events arriving after the pointer leaves, which is
            // how leaving is detected: the first move captures, and a move outside the client area
            // releases.
            if (Capture)
            {
                if (!ClientRectangle.Contains(e.Location))
                {
                    Invalidate();
                    Capture = false;
                }
            }
            else
            {
                Invalidate();
                Capture = true;
            }

            base.OnMouseMove(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
