using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Data
{
    /// <summary>
    /// Picture box that edits its picture: a double click loads an image file unless ReadOnly is
    /// set. ImageChanged is raised whenever Image is replaced.
    /// </summary>
    public class DataPicture : PictureBox
    {
        /// <summary>
        /// Blank picture shown for values that hold no image; the size matches the grid column's
        /// default cell.
        /// </summary>
        public static readonly Bitmap EmptyBitmap = new Bitmap(100, 104);

        private bool _bReadOnly;

        public event EventHandler ImageChanged;

        public bool ReadOnly
        {
            get { return _bReadOnly; }
            set { _bReadOnly = value; }
        }

        public new Image Image
        {
            get { return base.Image; }
            set
            {
                base.Image = value;
                ImageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);

            if (_bReadOnly) return;

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Images|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|All files|*.*";
                if (ofd.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    Image = Image.FromFile(ofd.FileName);
                }
            }
        }
    }
}
