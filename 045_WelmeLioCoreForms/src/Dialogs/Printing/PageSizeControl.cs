/*
 * Shows a page scaled to fit the control, with four semi-transparent gripper strips that the user
 * drags to set the top, bottom, left and right margins. The page size, margins and grip width live
 * in fields. UpdateScale and then UpdateDisplayLocation turn the page and client sizes into a
 * scale and a centred display rectangle, and GetGripperRect places each strip from those values
 * plus the margins. Mouse down picks a strip with HitTest and captures the mouse, mouse move turns
 * the pointer back into page units and rewrites the dragged margin, and mouse up ends the drag.
 * Brushes and the pen are built lazily at paint time and dropped when the enabled state changes or
 * the handle is destroyed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WelmeLio.Core.Forms.Drawing;

namespace WelmeLio.Core.Forms.Dialogs.Printing
{
    public class PageSizeControl : UserControl
    {
        /// <summary>
        /// Page size in page units. Its Width and Height drive the scale, and its Bottom and Right
        /// are the edges that the bottom and right margins are measured from during a drag.
        /// </summary>
        private RectangleF _rectPage = RectangleF.Empty;
        /// <summary>
        /// Thickness in pixels of each gripper strip. It is also the border reserved on every side
        /// of the client area around the page.
        /// </summary>
        private float _intGripWidth = 5.0f;
        /// <summary>
        /// Margins are stored in page units, measured inward from each page edge. _fltScale turns
        /// them into pixels only when gripper positions are computed.
        /// </summary>
        private float _intMarginTop = 0.0f;
        private float _intMarginBottom = 0.0f;
        private float _intMarginLeft = 0.0f;
        private float _intMarginRight = 0.0f;

        /// <summary>
        /// Owned by the control: replacing it through PreviewImage disposes the previous image.
        /// </summary>
        private Image _imgPreview = null;
        /// <summary>
        /// Where the page is drawn, in client pixels, with whole-number size and position.
        /// </summary>
        private RectangleF _rectDisplay = RectangleF.Empty;
        /// <summary>
        /// Pixels per page unit, capped at 1, so the page is shrunk to fit but never enlarged.
        /// </summary>
        private float _fltScale = 1.0f;

        /// <summary>
        /// The gripper being dragged, or Unknown when no drag is in progress. Painting reads it to
        /// pick the drag brush.
        /// </summary>
        private GripperType _gtCurrentDrag = GripperType.Unknown;
        /// <summary>
        /// Created on first paint by EnsureResources and disposed by KillResources, so these may be
        /// null outside painting.
        /// </summary>
        private Brush _brshStatic = null;
        private Brush _brshDrag = null;
        private Pen _penMargin = null;

        /// <summary>
        /// Unknown means both "no gripper hit" from HitTest and "not dragging" in _gtCurrentDrag.
        /// </summary>
        private enum GripperType
        {
            Top,
            Bottom,
            Left,
            Right,
            Unknown
        }

        private IContainer components;

        /// <summary>
        /// Raised only while the user drags a gripper and its pixel position changes. Setting the
        /// margin properties never raises it.
        /// </summary>
        public event EventHandler CroppingChanged;

        public PageSizeControl()
        {
            // UserPaint, AllPaintingInWmPaint and DoubleBuffer together make all drawing happen in
            // OnPaint without flicker. ResizeRedraw repaints everything on resize, which is needed
            // because the page is rescaled and recentred.
            SetStyle(
                 ControlStyles.UserPaint
                 | ControlStyles.ResizeRedraw
                 | ControlStyles.Selectable
                 | ControlStyles.AllPaintingInWmPaint
                 | ControlStyles.DoubleBuffer,
                 true);
            InitializeComponent();
        }

        public RectangleF PageRectangle
        {
            get { return _rectPage; }
            set
            {
                // RectangleF compares by value, so assigning an equal rectangle does nothing. The
                // scale must be updated before the display location, because the location
                // multiplies by it.
                if (!object.Equals(value, _rectPage))
                {
                    _rectPage = value;
                    UpdateScale();
                    UpdateDisplayLocation();
                    Invalidate();
                }
            }
        }

        public float GripWidth
        {
            get { return _intGripWidth; }
            set
            {
                // Clamped to 2..30 pixels: 50 becomes 30, 0 becomes 2. The grip width sets the
                // reserved border, so the scale and location are recomputed.
                value = Math.Min(value, 30);
                value = Math.Max(value, 2);

                if (!object.Equals(_intGripWidth, value))
                {
                    _intGripWidth = value;
                    UpdateScale();
                    UpdateDisplayLocation();
                    Invalidate();
                }
            }
        }

        public float MarginTop
        {
            get { return _intMarginTop; }
            set
            {
                // Negative values become 0, and there is no upper bound. Only a repaint is needed,
                // because margins move the grippers but leave the scale unchanged.
                value = Math.Max(0.0f, value);
                if (!object.Equals(_intMarginTop, value))
                {
                    _intMarginTop = value;
                    Invalidate();
                }
            }
        }

        public float MarginBottom
        {
            get { return _intMarginBottom; }
            set
            {
                // Same clamping as MarginTop; this margin is measured up from the page's bottom
                // edge.
                value = Math.Max(0.0f, value);
                if (!object.Equals(_intMarginBottom, value))
                {
                    _intMarginBottom = value;
                    Invalidate();
                }
            }
        }

        public float MarginLeft
        {
            get { return _intMarginLeft; }
            set
            {
                value = Math.Max(0.0f, value);
                if (!object.Equals(_intMarginLeft, value))
                {
                    _intMarginLeft = value;
                    Invalidate();
                }
            }
        }

        public float MarginRight
        {
            get { return _intMarginRight; }
            set
            {
                // Same clamping; this margin is measured in from the page's right edge.
                value = Math.Max(0.0f, value);
                if (!object.Equals(_intMarginRight, value))
                {
                    _intMarginRight = value;
                    Invalidate();
                }
            }
        }

        public Image PreviewImage
        {
            get { return _imgPreview; }
            set
            {
                // Setting the same instance does nothing. Otherwise the old image is disposed
                // before the new one is stored, so a caller must not go on using an image after
                // replacing it. Null leaves no image, and painting falls back to a white page.
                if (!object.Equals(value, _imgPreview))
                {
                    if (_imgPreview != null)
                    {
                        _imgPreview.Dispose();
                        _imgPreview = null;
                    }

                    if (value != null)
                    {
                        _imgPreview = value;
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Frees the brushes and pen together with the window handle; EnsureResources rebuilds them
        /// if painting resumes.
        /// </summary>
        protected override void DestroyHandle()
        {
            KillResources();
            base.DestroyHandle();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Brushes and pen are created here on demand, since KillResources may have cleared
            // them.
            EnsureResources();

            RectangleF rcFetch = new RectangleF();

            // First, draw the paper image
            if (_rectDisplay.IntersectsWith(e.ClipRectangle))
            {
                // Drawn only when the page area meets the clip region. The whole image, in source
                // pixels, is stretched to the truncated display rectangle, so its shape follows
                // the page rather than the image.
                if (_imgPreview != null)
                {
                    e.Graphics.DrawImage(_imgPreview,
                        Rectangle.Truncate(_rectDisplay),
                        0, 0, _imgPreview.Width, _imgPreview.Height,
                        GraphicsUnit.Pixel);
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.White,
                        _rectDisplay.X, _rectDisplay.Y,
                        _rectDisplay.Width, _rectDisplay.Height);
                }

                // The outline is drawn after the fill or image so it stays on top.
                e.Graphics.DrawRectangle(Pens.DarkSlateGray,
                    _rectDisplay.X, _rectDisplay.Y,
                    _rectDisplay.Width, _rectDisplay.Height);
            }

            // We can draw the gripper brush area now since it's easyer
            Brush brshPaint;

            // Top
            GetGripperRect(GripperType.Top, ref rcFetch);
            // Strips are drawn after the page with semi-transparent brushes, so the page shows
            // through. For the top strip the dotted line runs along its last pixel row, which is
            // the top margin boundary.
            if (rcFetch.IntersectsWith(e.ClipRectangle))
            {
                brshPaint = _gtCurrentDrag == GripperType.Top ? _brshDrag : _brshStatic;

                e.Graphics.FillRectangle(brshPaint, rcFetch);
                e.Graphics.DrawLine(_penMargin,
                    rcFetch.X, rcFetch.Bottom - 1,
                    rcFetch.Right, rcFetch.Bottom - 1);
            }

            // Bottom
            GetGripperRect(GripperType.Bottom, ref rcFetch);
            if (rcFetch.IntersectsWith(e.ClipRectangle))
            {
                brshPaint = _gtCurrentDrag == GripperType.Bottom ? _brshDrag : _brshStatic;

                e.Graphics.FillRectangle(brshPaint, rcFetch);
                // The bottom strip sits below its boundary, so its line runs along the strip's top
                // edge.
                e.Graphics.DrawLine(_penMargin,
                    rcFetch.X, rcFetch.Top,
                    rcFetch.Right, rcFetch.Top);
            }

            // Left
            GetGripperRect(GripperType.Left, ref rcFetch);
            if (rcFetch.IntersectsWith(e.ClipRectangle))
            {
                brshPaint = _gtCurrentDrag == GripperType.Left ? _brshDrag : _brshStatic;

                e.Graphics.FillRectangle(brshPaint, rcFetch);
                // The line runs along the right edge of the left strip, at the left margin
                // boundary.
                e.Graphics.DrawLine(_penMargin,
                    rcFetch.Right - 1, rcFetch.Top,
                    rcFetch.Right - 1, rcFetch.Bottom);
            }

            // Right
            GetGripperRect(GripperType.Right, ref rcFetch);
            if (rcFetch.IntersectsWith(e.ClipRectangle))
            {
                brshPaint = _gtCurrentDrag == GripperType.Right ? _brshDrag : _brshStatic;

                e.Graphics.FillRectangle(brshPaint, rcFetch);
                // The line runs along the left edge of the right strip.
                e.Graphics.DrawLine(_penMargin,
                    rcFetch.Left, rcFetch.Top,
                    rcFetch.Left, rcFetch.Bottom);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The brushes depend on Enabled, so they are dropped here and rebuilt in the matching
            // colors on the next paint.
            KillResources();
            base.OnEnabledChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // There's no way you're going to start edits and not get a mouse up,
            // so we won't wait for the mouse move to invalidate now
            _gtCurrentDrag = HitTest(e.X, e.Y);
            // Only the hit strip is repainted, to switch it to the drag brush. Capturing the mouse
            // keeps move and up events coming when the pointer leaves the control, so the drag
            // ends in OnMouseUp.
            if (_gtCurrentDrag != GripperType.Unknown)
            {
                RectangleF rcFetch = new RectangleF();
                GetGripperRect(_gtCurrentDrag, ref rcFetch);
                Invalidate(Rectangle.Truncate(rcFetch));

                Capture = true;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // If we're not dragging, just set cursors and such
            if (_gtCurrentDrag == GripperType.Unknown)
            {
                // Hovering only: the cursor shows which gripper a press would grab.
                GripperType gt = HitTest(e.X, e.Y);
                switch (gt)
                {
                    case GripperType.Top:
                        Cursor = Cursors.PanNorth;
                        break;
                    case GripperType.Bottom:
                        Cursor = Cursors.PanSouth;
                        break;
                    case GripperType.Left:
                        Cursor = Cursors.PanWest;
                        break;
                    case GripperType.Right:
                        Cursor = Cursors.PanEast;
                        break;
                    default:
                        Cursor = Cursors.Default;
                        break;
                }
            }

            else // We're edditing the fing thing
            {
                RectangleF rcOld = new RectangleF();

                RectangleF rcNew = new RectangleF();

                // Always change to page coordinates
                float nX = DisplayToPageX(e.X);
                // Both coordinates are already clamped to the page's width and height before the
                // margin rules below apply.
                float nY = DisplayToPageY(e.Y);

                // The strip's pixel rectangle before the margin changes, kept for comparison and
                // to erase the old position.
                GetGripperRect(_gtCurrentDrag, ref rcOld);
                rcNew = rcOld;

                switch (_gtCurrentDrag)
                {
                    case GripperType.Top:
                        // The top margin cannot pass the bottom margin's line. Example: a page of
                        // 400x800 at the origin with bottom margin 100 and the pointer at page y
                        // 750: nY is clamped to 700, and the top margin becomes 700.
                        nY = Math.Min(nY, _rectPage.Bottom - _intMarginBottom);
                        _intMarginTop = nY;
                        break;
                    case GripperType.Bottom:
                        // The bottom line cannot rise above the top margin, and the margin is the
                        // distance from the page bottom. Example: with top margin 200 and the
                        // pointer at page y 50, nY becomes 200 and the bottom margin 800 - 200 =
                        // 600.
                        nY = Math.Max(nY, _intMarginTop);
                        _intMarginBottom = (_rectPage.Bottom - nY);
                        break;
                    case GripperType.Left:
                        // Left and right follow the same rules along the x axis.
                        nX = Math.Min(nX, _rectPage.Right - _intMarginRight);
                        _intMarginLeft = nX;
                        break;
                    case GripperType.Right:
                        nX = Math.Max(nX, _intMarginLeft);
                        _intMarginRight = (_rectPage.Right - nX);
                        break;
                }

                GetGripperRect(_gtCurrentDrag, ref rcNew);

                // The margin field has already changed, but the repaint and the event happen only
                // when the strip moves by at least a pixel, because GetGripperRect truncates the
                // scaled margin. Smaller moves update the margin without notice. Both the old and
                // new areas are invalidated to erase the strip and draw it again.
                if (rcNew != rcOld)
                {
                    Invalidate(Rectangle.Truncate(rcOld));
                    Invalidate(Rectangle.Truncate(rcNew));
                    OnCroppingChanged();
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The repaint shows the strip with the static brush, because _gtCurrentDrag is cleared
            // below before painting happens.
            if (_gtCurrentDrag != GripperType.Unknown)
            {
                // Invalidate the area that was being dragged
                RectangleF rcFetch = new RectangleF();
                GetGripperRect(_gtCurrentDrag, ref rcFetch);
                Invalidate(Rectangle.Truncate(rcFetch));

                Capture = false;
                Cursor = Cursors.Default;

                _gtCurrentDrag = GripperType.Unknown;
            }

            base.OnMouseUp(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Client size drives both the fit ratio and the centring, so both are recomputed,
            // scale first.
            UpdateScale();
            UpdateDisplayLocation();
            base.OnSizeChanged(e);
        }

        protected virtual void OnCroppingChanged()
        {
            // The event is raised only when a handler is attached, with this control as sender and
            // empty arguments.
            if (CroppingChanged != null)
            {
                CroppingChanged(this, EventArgs.Empty);
            }
        }

        private void EnsureResources()
        {
            // Each resource is made only when it is null. Colors are chosen from Enabled at
            // creation time, which is why OnEnabledChanged discards them. Alphas of 75 and 100
            // keep the page visible under the strips, and the dragged strip is more opaque. When
            // disabled, each color first passes through Render.DesaturateColor.
            if (_brshStatic == null)
            {

                if (Enabled)
                {
                    _brshStatic = new SolidBrush(Color.FromArgb(75, Color.SteelBlue));
                }
                else
                {
                    _brshStatic = new SolidBrush(Color.FromArgb(75, Render.DesaturateColor(Color.SteelBlue)));
                }
            }

            if (_brshDrag == null)
            {
                if (Enabled)
                {
                    _brshDrag = new SolidBrush(Color.FromArgb(100, Color.SlateGray));
                }
                else
                {
                    _brshDrag = new SolidBrush(Color.FromArgb(100, Render.DesaturateColor(Color.SlateGray)));
                }
            }

            if (_penMargin == null)
            {
                // A 1.5-pixel dotted black pen for the margin lines.
                _penMargin = new Pen(Color.Black, 1.5f);
                _penMargin.DashStyle = DashStyle.Dot;
            }
        }

        /// <summary>
        /// Each resource is disposed and set to null, so repeated calls do nothing further and
        /// EnsureResources can rebuild them.
        /// </summary>
        private void KillResources()
        {
            if (_brshStatic != null)
            {
                _brshStatic.Dispose();
                _brshStatic = null;
            }

            if (_brshDrag != null)
            {
                _brshDrag.Dispose();
                _brshDrag = null;
            }

            if (_penMargin != null)
            {
                _penMargin.Dispose();
                _penMargin = null;
            }
        }

        /// <summary>
        /// Checks the strips in the order top, bottom, left, right and returns the first that
        /// contains the point. Horizontal strips span the full client width and vertical ones the
        /// full height, so where they cross, top or bottom wins over left or right.
        /// </summary>
        private GripperType HitTest(int nX, int nY)
        {
            RectangleF rcTest = new RectangleF();

            // Top
            GetGripperRect(GripperType.Top, ref rcTest);
            if (rcTest.Contains(nX, nY))
            {
                return GripperType.Top;
            }

            // Bottom
            GetGripperRect(GripperType.Bottom, ref rcTest);
            if (rcTest.Contains(nX, nY))
            {
                return GripperType.Bottom;
            }

            // Left
            GetGripperRect(GripperType.Left, ref rcTest);
            if (rcTest.Contains(nX, nY))
            {
                return GripperType.Left;
            }

            // Right
            GetGripperRect(GripperType.Right, ref rcTest);
            if (rcTest.Contains(nX, nY))
            {
                return GripperType.Right;
            }

            // Nothing
            return GripperType.Unknown;
        }

        /// <summary>
        /// Gives strips in client pixels. Top and left strips end at their margin line, while
        /// bottom and right strips start at it. Each is _intGripWidth thick and runs across the
        /// whole client area. Scaled margins are truncated to whole pixels. Example: display at
        /// (30, 5), scale 0.375, top margin 200: Y = 5 + 75 - 5 = 75, height 5. With zero margins
        /// the strips fall in the border reserved by UpdateDisplayLocation.
        /// </summary>
        private void GetGripperRect(GripperType gtFetch, ref RectangleF rcDest)
        {
            switch (gtFetch)
            {
                case GripperType.Top:
                    rcDest.Y = _rectDisplay.Y + (int)(this._intMarginTop * _fltScale) - _intGripWidth;
                    rcDest.Height = _intGripWidth;
                    rcDest.X = 0;
                    rcDest.Width = ClientSize.Width;
                    break;
                case GripperType.Bottom:
                    rcDest.Y = _rectDisplay.Bottom - (int)(this._intMarginBottom * _fltScale);
                    rcDest.Height = _intGripWidth;
                    rcDest.X = 0;
                    rcDest.Width = ClientSize.Width;
                    break;
                case GripperType.Left:
                    rcDest.Y = 0;
                    rcDest.Height = ClientSize.Height;
                    rcDest.X = _rectDisplay.X + (int)(this._intMarginLeft * _fltScale) - _intGripWidth;
                    rcDest.Width = _intGripWidth;
                    break;
                case GripperType.Right:
                    rcDest.Y = 0;
                    rcDest.Height = ClientSize.Height;
                    rcDest.X = _rectDisplay.Right - (int)(this._intMarginRight * _fltScale);
                    rcDest.Width = _intGripWidth;
                    break;
                default:
                    // Unknown gives an empty rectangle.
                    rcDest = Rectangle.Empty;
                    break;
            }
        }

        /// <summary>
        /// Reverses the display mapping: subtract the page's display top, divide by the scale, then
        /// clamp to 0..page height. Example: display top 5, scale 0.375, pointer y 80 gives (80 -
        /// 5) / 0.375 = 200.
        /// </summary>
        private float DisplayToPageY(int nWinY)
        {
            // Convert the Y coordinate
            float nY = (nWinY - _rectDisplay.Top) / _fltScale;

            nY = Math.Max(0, nY);
            nY = Math.Min(_rectPage.Height, nY);

            return nY;
        }

        /// <summary>
        /// Same as DisplayToPageY along the x axis, clamped to 0..page width.
        /// </summary>
        private float DisplayToPageX(int nWinX)
        {
            // Convert the X coordinate
            float nX = (nWinX - _rectDisplay.Left) / _fltScale;

            nX = Math.Max(0, nX);
            nX = Math.Min(_rectPage.Width, nX);

            return nX;
        }

        /// <summary>
        /// Needs _fltScale from UpdateScale. Centres the scaled page inside the client area minus a
        /// grip-wide border on each side, truncating to whole pixels. Example: page 400x800, client
        /// 210x310, grip 5, scale 0.375: width 150 and X = 5 + (210 - 10 - 150) / 2 = 30; height
        /// 300 and Y = 5 + 0 = 5.
        /// </summary>
        private void UpdateDisplayLocation()
        {
            _rectDisplay.Width = (int)(_rectPage.Width * _fltScale);
            _rectDisplay.X = _intGripWidth + (int)((ClientSize.Width - (2 * _intGripWidth) - _rectDisplay.Width) / 2);

            _rectDisplay.Height = (int)(_rectPage.Height * _fltScale);
            _rectDisplay.Y = _intGripWidth + (int)((ClientSize.Height - (2 * _intGripWidth) - _rectDisplay.Height) / 2);
        }

        private void UpdateScale()
        {
            // We need to subtract the grippers' width to obtain our true inner
            // clipping area
            // The scale is always the smallest ratio of the position component
            float xRatio = (float)(ClientSize.Width - (2 * _intGripWidth)) / (float)(_rectPage.Width);
            // Example: client 210x310, grip 5, page 400x800: xRatio = 200/400 = 0.5 and yRatio =
            // 300/800 = 0.375, so the scale is 0.375 and height limits the fit. A zero page width
            // or height gives an infinite ratio for that axis under float division, so the other
            // axis decides; if both are infinite, the cap below makes the scale 1.
            float yRatio = (float)(ClientSize.Height - (2 * _intGripWidth)) / (float)(_rectPage.Height);

            _fltScale = Math.Min(xRatio, yRatio);

            // Never scale above 1.0
            _fltScale = Math.Min(1.0f, _fltScale);
        }

        /// <summary>
        /// Disposes only the component container; the drawing resources are released in
        /// DestroyHandle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets font-based autoscaling, with layout suspended while the properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // Control_CropEdit
            // 
            AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "Control_CropEdit";
            ResumeLayout(false);
        }
    }
}
