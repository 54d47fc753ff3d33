/*
 * Previews an image file in a PictureBox inside a panel. The image keeps its aspect ratio and is
 * centred whenever a file is opened or the panel is resized. The loaded Image is held until
 * ClosePreview releases it, and Dispose also calls ClosePreview. Raw content cannot be shown, so
 * ShowContent always reports false.
 */
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview
{
	public class ImagePreviewHandlerHost : Panel, IPreviewHandlerHost
	{
		private PictureBox _pictureBox;
		private Image _imageCurrent;
		private string _strCurrentLocation = string.Empty;

		public ImagePreviewHandlerHost()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClosePreview();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			_pictureBox = new PictureBox();
			((System.ComponentModel.ISupportInitialize)(_pictureBox)).BeginInit();
			this.SuspendLayout();
			//
			// PicBox
			//
			_pictureBox.Name = "PicBox";
			_pictureBox.TabIndex = 3;
			_pictureBox.TabStop = false;
			_pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_pictureBox.Location = new Point(0, 0);
			_pictureBox.Size = new Size(153, 144);
			this.Controls.Add(_pictureBox);
			//
			// ZoomedPictureBox
			//
			this.Name = "ZoomedPictureBox";
			((System.ComponentModel.ISupportInitialize)(_pictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		[Browsable(false)]
		public Image Bitmap
		{
			get
			{
				return _imageCurrent;
			}
		}

		// Methods

		public bool OpenLink(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				return false;
			}
			if (File.Exists(filename))
			{
				_strCurrentLocation = filename;
				// Image.FromFile keeps the file open until this image is disposed in ClosePreview.
				_imageCurrent = Image.FromFile(_strCurrentLocation);
				_pictureBox.Image = _imageCurrent;
				this.UpdateImageSize();
				return true;
			}
			return false;
		}

		public bool ShowContent(string strContent)
		{
			return false;
		}

		public void ClosePreview()
		{
			_strCurrentLocation = string.Empty;
			_pictureBox.Image = null;
			if (_imageCurrent != null)
			{
				_imageCurrent.Dispose();
				_imageCurrent = null;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.UpdateImageSize();
		}

		private void UpdateImageSize()
		{
			if (_imageCurrent != null)
			{
				// Scales by the larger ratio so the image fits both sides. An 800x600 image in a
				// 400x400 panel gives factors 2 and 1.5, so the box is 400x300, placed at (0,50).
				float wfactor = (_imageCurrent.Width / (float)this.Width);
				float hfactor = (_imageCurrent.Height / (float)this.Height);
				float nfactor = Math.Max(wfactor, hfactor);
				if (nfactor != 0)
				{
					_pictureBox.Width = Convert.ToInt32(_imageCurrent.Width / nfactor);
					_pictureBox.Height = Convert.ToInt32(_imageCurrent.Height / nfactor);
					_pictureBox.Location = new Point(
						((this.Width - _pictureBox.Width) / 2),
						((this.Height - _pictureBox.Height) / 2)
						);
				}
			}
		}
	}
}
