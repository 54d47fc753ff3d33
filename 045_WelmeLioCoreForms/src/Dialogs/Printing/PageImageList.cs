/*
 * Keeps page images as raw enhanced-metafile bytes instead of live Image objects, and decodes a
 * new Image on every indexer read. Add and the indexer setter both encode through GetBytes, which
 * needs a Metafile.
 */
using API = WelmeLio.Windows.API.API;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;


namespace WelmeLio.Core.Forms.Dialogs.Printing
{
    public class PageImageList
    {
        private List<byte[]> _list = new List<byte[]>();

        public void Clear()
        {
            _list.Clear();
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Takes ownership of the image and disposes it after encoding, so the caller must not use
        /// it afterward.
        /// </summary>
        public void Add(Image img)
        {
            _list.Add(GetBytes(img));   
            img.Dispose();
        }
        
        public Image this[int index]
        {
            get { return GetImage(_list[index]);}
            // Unlike Add, the setter does not dispose the image it is given.
            set { _list[index] = GetBytes(value);}

        }

        private byte[] GetBytes(Image img)
        {
            // The image must be a Metafile, because any other Image turns the cast into null.
            var hemf = (img as Metafile).GetHenhmetafile();
            var h = hemf.ToInt32();
            // The first call, with a null buffer, returns the required byte count, and the second
            // call fills the array.
            var len = API.GDI32.GetEnhMetaFileBits(h, 0, null);
            byte[] data = new byte[len];
            API.GDI32.GetEnhMetaFileBits(h, len, data);
            // The handle is released once its bits have been copied.
            API.GDI32.DeleteEnhMetaFile(hemf);
            return data;
        }
        private Image GetImage(byte[] data)
        {
            // Each read returns a fresh Image, which the caller owns.
            return Image.FromStream(new MemoryStream(data) );
        }

    }
}
