/*
 * Shows a column of pictures in a Windows Forms DataGrid and edits them with one DataPicture
 * control laid over the active cell. Cell values may be Image objects or byte arrays.
 * ObjectToImage turns either form into an Image for painting, sizing and editing, and
 * SetImageAtRow writes an edited image back in the form the row already holds. Edit loads the cell
 * into the editor and then subscribes to ImageChanged, and the first change sets the editing flag.
 * Commit writes the image only when that flag is set. Commit, Abort and ConcedeFocus each clear
 * the flag and unsubscribe the handler.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.Drawing.Imaging;

namespace WelmeLio.Core.Forms.Data
{
    public class DataGridDataPictureColumn : DataGridColumnStyle
    {
        #region Member variables
        /// <summary>
        /// Set by the first ImageChanged after Edit and cleared by Commit, Abort and ConcedeFocus.
        /// While it is set, Edit keeps the editor's pending image instead of reloading the cell,
        /// and Commit writes that image back.
        /// </summary>
        private bool m_bIsEditing;
        /// <summary>
        /// A single editor serves every row. It stays hidden until Edit shows it, and
        /// SetDataGridInColumn adds it to the grid's Controls.
        /// </summary>
        private DataPicture m_dpEditor = new DataPicture();
        #endregion

        #region Constructors
        /// <summary>
        /// The editor starts hidden so that it is not drawn over the grid before any cell is
        /// edited.
        /// </summary>
        public DataGridDataPictureColumn()
        { m_dpEditor.Visible = false; }
        #endregion 

        #region Methods
        /// <summary>
        /// Leaving the column drops any pending change without writing it: the flag is cleared and
        /// the editor is hidden.
        /// </summary>
        protected override void ConcedeFocus()
        {
            m_bIsEditing = false;
            m_dpEditor.ImageChanged
                -= this.dataPictureImageChanged;
            m_dpEditor.Visible = false;
            base.ConcedeFocus();
        }

        protected override void SetDataGrid(DataGrid value)
        { base.SetDataGrid(value); }

        /// <summary>
        /// Discards the pending change without hiding the editor. Invalidate repaints the column so
        /// that the stored image shows again.
        /// </summary>
        protected override void Abort(int rowNum)
        {
            m_bIsEditing = false;
            m_dpEditor.ImageChanged
                -= this.dataPictureImageChanged;
            this.Invalidate();
        }

        /// <summary>
        /// The bounds are collapsed and the handler is unsubscribed before the flag test, so the
        /// editor is moved out of the way even when nothing changed; in that case true is returned
        /// without touching the row. If writing fails, Abort is called and false is returned.
        /// </summary>
        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            System.Drawing.Image img;

            m_dpEditor.Bounds = Rectangle.Empty;
            m_dpEditor.ImageChanged
                -= this.dataPictureImageChanged;
            if (m_bIsEditing == false)
                return true;
            m_bIsEditing = false;
            try
            {
                img = m_dpEditor.Image;
                SetImageAtRow(dataSource, rowNum, img);
                this.Invalidate();
            }
            catch (Exception)
            {
                this.Abort(rowNum);
                return false;
            }
            return true;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, 
            string instantText, bool cellIsVisible)
        {
            // Passed as true so that an Image cell value is cloned. The editor then changes its
            // own copy rather than the object the row holds.
            bool dummy = true;

            // The image is reloaded from the row only when no change is pending, so re-entering
            // the cell during an edit keeps the unsaved image.
            if (m_bIsEditing == false)
                m_dpEditor.Image = GetImageAtRow(source, rowNum, ref dummy);
            if (cellIsVisible == true)
            {
                m_dpEditor.Bounds = bounds;
                m_dpEditor.SizeMode = PictureBoxSizeMode.Normal;
                m_dpEditor.Visible = true;
                // The editor is read-only when the column is, or when the table style is read-only
                // while the grid itself is not.
                m_dpEditor.ReadOnly = this.ReadOnly
                    || (this.DataGridTableStyle.ReadOnly == true 
                      && this.DataGridTableStyle.DataGrid.ReadOnly == false);
                // Subscribed after Image is set above, so loading the cell cannot mark it as being
                // edited.
                m_dpEditor.ImageChanged 
                    += new EventHandler(this.dataPictureImageChanged);
            }
            else
                m_dpEditor.Visible = false;
            if (m_dpEditor.Visible == true)
                this.DataGridTableStyle.DataGrid.Invalidate(bounds);
        }

        protected override Size GetPreferredSize(Graphics g, 
            object value)
        {
            // 100 by 104 is returned only when no image comes back. Otherwise the image's own size
            // is returned, and a decoded copy is disposed afterwards.
            Size ret = new Size(100, 104);
            Image img;
            bool bCopy = false;

            img = this.ObjectToImage(value, ref bCopy);
            if (img != null)
            {
                ret = img.Size;
                if (bCopy == true)
                    img.Dispose();
            }
            return ret;
        }

        protected override int GetMinimumHeight()
        { return 104; }

        protected override int GetPreferredHeight(Graphics g, 
            object value)
        {
            // Uses 104, the same value as GetMinimumHeight, when no image comes back; otherwise
            // the image's height.
            int ret = 104;
            Image img;
            bool bCopy = false;

            img = ObjectToImage(value, ref bCopy);
            if (img != null)
            {
                ret = img.Size.Height;
                if (bCopy == true)
                    img.Dispose();
            }
            return ret;
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
        {   this.Paint(g, bounds, source, rowNum, alignToRight: false);  }

        /// <summary>
        /// Fills with the table style's back and fore colours, not the grid's.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
        {
            this.Paint(g, bounds, source, rowNum, 
                new SolidBrush(this.DataGridTableStyle.BackColor),
                new SolidBrush(this.DataGridTableStyle.ForeColor),
                alignToRight);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            Image img;
            // Starts false, so an Image value is drawn directly without cloning. A byte array is
            // decoded into a new Bitmap, which is marked as copied and disposed after drawing.
            bool bCopied = false;

            img = this.GetImageAtRow(source, rowNum, ref bCopied);
            g.FillRectangle(backBrush, bounds);
            if (img != null)
            {
                Rectangle r;

                // An image smaller than the cell keeps its size and is aligned within it. A larger
                // one is drawn into the full cell extent and is therefore scaled down.
                r = this.justify(bounds, img.Size, this.Alignment);
                g.DrawImage(img, r.X, r.Y, r.Width, r.Height);
                if (bCopied == true)
                    img.Dispose();
            }
        }

        /// <summary>
        /// Moves the editor out of the previous grid's Controls and into the new grid's, so it can
        /// sit over that grid's cells. A null grid just detaches it.
        /// </summary>
        protected override void SetDataGridInColumn(DataGrid value)
        {
            base.SetDataGridInColumn(value);
            if (m_dpEditor.Parent != null)
                m_dpEditor.Parent.Controls.Remove(m_dpEditor);
            if (value != null)
                value.Controls.Add(m_dpEditor);
        }

        /// <summary>
        /// Only the first change after Edit tells the grid that editing has started; later changes
        /// return early.
        /// </summary>
        private void dataPictureImageChanged(object sender, EventArgs e)
        {
            if (m_bIsEditing == true)
                return;
            m_bIsEditing = true;
            base.ColumnStartedEditing(m_dpEditor);
        }

        /// <summary>
        /// Shrinks r to the image size where the image is smaller. Horizontal position follows the
        /// column alignment, and vertical position is always centred. Example: a 200x104 cell and a
        /// 50x60 image with Center give X += 75, Y += 22 and a size of 50x60; with Right, X += 150
        /// instead.
        /// </summary>
        private Rectangle justify(Rectangle r, Size sz, 
            HorizontalAlignment align)
        {
            if (sz.Width < r.Width)
            {
                switch (align)
                {
                    case HorizontalAlignment.Right:
                        r.X += (r.Width - sz.Width);
                        break;
                    case HorizontalAlignment.Center:
                        r.X += ((r.Width - sz.Width) >> 1);
                        break;
                    case HorizontalAlignment.Left:
                    default:
                        break;
                }
                r.Width = sz.Width;
            }
            if (sz.Height < r.Height)
            {
                r.Y += ((r.Height - sz.Height) >> 1);
                r.Height = sz.Height;
            }
            return r;
        }
        #endregion

        #region Protecteds
        /// <summary>
        /// bCopy on entry says whether an Image value must be cloned. On return, true means the
        /// caller owns the image and must dispose it.
        /// </summary>
        protected Image GetImageAtRow(CurrencyManager source,
            int rowNum, ref bool bCopy)
        { return ObjectToImage(this.GetColumnValueAtRow(source, rowNum), ref  bCopy); }

        protected void SetImageAtRow(CurrencyManager dataSource, 
            int rowNum, Image imgSource)
        {
            object dest;
            bool bEmpty;

            dest = GetColumnValueAtRow(dataSource, rowNum);
            bEmpty = dest == null || dest is DBNull;
            // The new image is stored in the same form the row already holds; an empty row (null or
            // DBNull) takes an Image if the column's type is one, else a byte array. Any other kind
            // of value is left unchanged.
            if (dest is Image
                || (bEmpty && typeof(Image).IsAssignableFrom(this.PropertyDescriptor.PropertyType)))
                SetColumnValueAtRow(dataSource, rowNum, imgSource);
            else if (dest is byte[] || bEmpty)
            {
                byte[] buff = imageToByteArray(imgSource);

                SetColumnValueAtRow(dataSource, rowNum, buff);
            }
        }
        #endregion

        #region Sataics
        /// <summary>
        /// Returns the Image itself (cloned when bCopy is true), a new Bitmap decoded from a byte
        /// array with bCopy set to true, or DataPicture.EmptyBitmap for any other value, including
        /// null and DBNull. In the last case bCopy is left as it came in.
        /// </summary>
        private Image ObjectToImage(object objSource, ref bool bCopy)
        {
            Image img = null;

            img = objSource as Image;
            if (img != null)
            {
                if (bCopy == true)
                    img = (Image)img.Clone();
            } // if - IS of type Image
            else if (objSource is byte[])
            {
                img = byteArrayToImage((byte[])objSource);
                bCopy = true;
            } // if - IS data
            else
                img = DataPicture.EmptyBitmap;
            return img;
        }

        private static Image byteArrayToImage(byte[] ba)
        {
            MemoryStream ms = new MemoryStream();
            Image img = null;

            try
            {
                // The bytes are copied into the stream, and the stream is rewound so that decoding
                // starts at the first byte.
                ms.Write(ba, 0, ba.Length);
                ms.Position = 0;
                img = new Bitmap(ms);
            }
            finally
            {
                // The stream stays open while the Bitmap lives; it is closed only if decoding failed.
                if (img == null)
                    ms.Close();
            }
            return img;
        }

        private static byte[] imageToByteArray(Image img)
        {
            MemoryStream mem = new MemoryStream();
            ImageFormat iFormat = img.RawFormat;

            if (iFormat == ImageFormat.MemoryBmp)
                iFormat = ImageFormat.Bmp;
            // Encodes with the first encoder that GDI+ lists and returns the memory stream's
            // buffer.
            img.Save(mem, ImageCodecInfo.GetImageEncoders()[0], null);
            mem.Close();
            return mem.GetBuffer();
        }
        #endregion
    } // DataGridDataPictureColumn

} // WelmeLio.Core.Forms.Data
