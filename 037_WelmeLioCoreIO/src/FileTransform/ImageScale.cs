/*
 * Shrinks an image file so its longer side is at most Size pixels, keeping the aspect ratio and
 * never enlarging, then saves it in the source's format. If AddTimeStamp is on, the file's
 * creation time is also drawn in the lower-right corner. Turning the stamp on creates a shared
 * StringFormat, a brush and a font, which StampImage reuses for every file. Turning it off, or
 * disposing the object, releases them. Changing Size while stamping rebuilds the font at a tenth
 * of Size, capped at 12 pixels.
 */
using System;
using System.Drawing;
using System.IO;

namespace WelmeLio.Core.IO.FileTransform
{

public class ImageScale : FileTransform
{
    public enum StampPosition
    {
        TopLeft,
        TopMiddle,
        TopRight,
        CentreLeft,
        CentreMiddle,
        CentreRight,
        BottomLeft,
        BottomMiddle,
        BottomRight
    }

    private float    flSize = 100;
    private bool     bAddStamp;
    private StringFormat
                     sfDraw;
    private Font     fontStamp;
    private Brush    brshBackGround;
    /// <summary>
    /// Empty means the stamp box has not been measured for the current font.
    /// </summary>
    private SizeF    szStamp = SizeF.Empty;


    public ImageScale(float flSize)
    {
        Size = flSize;
    }

    public ImageScale(string strSourceRoot, float flSize) : base(strSourceRoot)
    {
        Size = flSize;
    }

    public ImageScale(string strSourceRoot, string strDestRoot, float flSize) : base(strSourceRoot, strDestRoot)
    {
        Size = flSize;
    }

    /// <summary>
    /// GDI objects are released only on the disposing path, not from a finalizer.
    /// </summary>
    protected override void Dispose(bool bDisposing)
    {
        if (bDisposing)
            KillGraphics();

        base.Dispose(bDisposing);
    }

    public float Size
    {
        get { return  flSize; }
        set
        {
            flSize = value;
            // The font tracks Size only while stamping; otherwise it is built when AddTimeStamp is
            // switched on.
            if (bAddStamp)
                CheckFont(flSize / 10);
        }
    }


    public bool AddTimeStamp
    {
        get { return bAddStamp; }
        set
        {
            bAddStamp = value;
            if (bAddStamp)
            {
                InitializeGraphics();
                CheckFont(flSize / 10);
            }
            else
                KillGraphics();
        }
    }

    protected override void OnRefresh(string strSourcePath, string strDestPath)
    {
        Bitmap        bmSource = null, bmNew = null;

        try
        {
            FileInfo  fiSource = new FileInfo(strSourcePath);
            float     flScale;

            bmSource = new Bitmap(strSourcePath);
            // The longer side sets the scale: 800x600 with Size 100 gives 100/800 = 0.125, so the
            // result is 100x75.
            if (bmSource.Width > bmSource.Height)
                flScale = flSize / (float) bmSource.Width;
            else
                flScale = flSize / (float) bmSource.Height;
            // Capping at 1 keeps small images at their own size: 50x40 with Size 100 would give 2,
            // and stays 1.
            flScale = Math.Min(1, flScale);
            bmNew = new Bitmap(bmSource, new Size((int) (bmSource.Width * flScale), (int) (bmSource.Height * flScale)));

            if (bAddStamp)
                StampImage(bmNew, fiSource.CreationTime);

            // FileMode.Create overwrites an existing file, and FileShare.None keeps others out
            // while it is written.
            using (FileStream fsDest = new FileStream(strDestPath, FileMode.Create, FileAccess.Write, FileShare.None))
                bmNew.Save(fsDest,  bmSource.RawFormat);
        }
        finally
        {
            // Either bitmap may still be null if loading or scaling threw, so each is checked
            // before disposal.
            if (bmSource != null)
                bmSource.Dispose();
            if (bmNew != null)
                bmNew.Dispose();
        }
    }

    private void InitializeGraphics()
    {
        if (sfDraw == null)
        {
            sfDraw = new StringFormat(StringFormat.GenericDefault);
            sfDraw.Alignment        = StringAlignment.Center;
            sfDraw.LineAlignment    = StringAlignment.Center;
            sfDraw.FormatFlags      = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            sfDraw.Trimming         = StringTrimming.None;
        }

        if (brshBackGround == null)
            brshBackGround = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
    }

    private void KillGraphics()
    {
        if (sfDraw != null)
        {
            sfDraw.Dispose();
            sfDraw = null;
        }

        if (brshBackGround != null)
        {
            brshBackGround.Dispose();
            brshBackGround = null;
        }

        if (fontStamp != null)
        {
            fontStamp.Dispose();
            fontStamp = null;
        }
    }


    private void StampImage(Image imgNew, DateTime dtStamp)
    {
        Graphics    grStamp = Graphics.FromImage(imgNew);
        string      strStamp = dtStamp.ToShortDateString() + " " + dtStamp.ToLongTimeString();

        CheckStampSize(grStamp);
        // The box's right and bottom edges sit in from the image corner by 1/25 of the width and
        // height, which is 4 and 3 pixels for a 100x75 image.
        Rectangle   rcStamp = new Rectangle(imgNew.Width - (int) szStamp.Width - imgNew.Width / 25, imgNew.Height - (int) szStamp.Height - imgNew.Height / 25,
                                            (int) szStamp.Width, (int) szStamp.Height);
        grStamp.FillRectangle(brshBackGround, rcStamp);
        // The text is drawn four times in black, shifted diagonally by this amount, and once in
        // white at the centre, which gives the text a dark outline; for fonts under 20 pixels the
        // shift is 1 pixel.
        int     iHeight = (int) fontStamp.Size / 10;
        iHeight = Math.Max(iHeight, 1);
        rcStamp.Offset(-iHeight, -iHeight);
        grStamp.DrawString(strStamp, fontStamp, Brushes.Black, rcStamp, sfDraw);
        rcStamp.Offset(0, iHeight * 2);
        grStamp.DrawString(strStamp, fontStamp, Brushes.Black, rcStamp, sfDraw);
        rcStamp.Offset(iHeight * 2, 0);
        grStamp.DrawString(strStamp, fontStamp, Brushes.Black, rcStamp, sfDraw);
        rcStamp.Offset(0, iHeight * -2);
        grStamp.DrawString(strStamp, fontStamp, Brushes.Black, rcStamp, sfDraw);
        rcStamp.Offset(-iHeight, iHeight);
        grStamp.DrawString(strStamp, fontStamp, Brushes.WhiteSmoke, rcStamp, sfDraw);
        grStamp.Dispose();
    }

    private void CheckFont(float flHeight)
    {
        // Size 100 asks for 10 pixels, but Size 500 asks for 50 and is capped at 12.
        flHeight = Math.Min(flHeight, 12);
        if (fontStamp != null  &&  fontStamp.GetHeight() != flHeight)
        {
            fontStamp.Dispose();
            fontStamp = null;
        }
        if (fontStamp == null)
        {
            fontStamp = new Font("Calibri", flHeight, FontStyle.Bold, GraphicsUnit.Pixel);
            // A new font invalidates the measured box, so the next stamp measures it again.
            szStamp = SizeF.Empty;
        }
    }


    private void CheckStampSize(Graphics grUse)
    {
        if (szStamp.IsEmpty)
            szStamp = grUse.MeasureString("00/00/0000 00:00:00", fontStamp, 1000, sfDraw);
    }
}

}
