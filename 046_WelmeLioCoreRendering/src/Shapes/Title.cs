/*
 * Renders a line of text as a shape. The glyph outlines of Text, in font Face with the Bold,
 * Italic and Underline flags, form the path that the base surface fills, clips effects to and
 * strokes as a border. CreateDrawingShape sizes the font from the surface height and centres the
 * text horizontally. Every setter calls MarkForRender before storing, so the cached path and image
 * are rebuilt on the next render.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Rendering.Shapes
{
    /// <summary>
    /// Implements a shape class that derives from the class DrawingSurface.
    /// This class implements a title object.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class Title : DrawingSurface
    {
        #region Constructors
        /// <summary>
        /// Represents the default constructor for this class.
        /// </summary>
        public Title(int intWidth, int intHeight)
            : base(intWidth, intHeight)
        {
        }
        #endregion

        #region Destructor
        ///<summary>
        ///Releases the unmanaged resources used by the MyObj and optionally releases the managed resources.
        ///</summary> 
        ///<param name="bManual">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool bManual)
        {
            base.Dispose(bManual);
        }
        #endregion

        #region Interface
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                if (!Object.Equals(m_strText, value))
                {
                    this.MarkForRender();
                    m_strText = value;
                }
            }
        }
        public string Face
        {
            get
            {
                return m_strFace;
            }
            set
            {
                if (!Object.Equals(m_strFace, value))
                {
                    this.MarkForRender();
                    m_strFace = value;
                }
            }
        }

        public bool Bold
        {
            get
            {
                // Tests the single flag bit inside the combined FontStyle, so other style bits do
                // not affect the answer.
                return (0 < (int)(m_fsFontStyle & (FontStyle.Bold)));
            }
            set
            {
                // Setting the current state again changes nothing and keeps the cached image;
                // Italic and Underline follow the same pattern.
                if (this.Bold != value)
                {
                    this.MarkForRender();
                    if (value)
                    {
                        m_fsFontStyle = m_fsFontStyle | FontStyle.Bold;
                    }
                    else
                    {
                        m_fsFontStyle = m_fsFontStyle & (~FontStyle.Bold);
                    }
                }
            }
        }
        public bool Italic
        {
            get
            {
                return (0 < (int)(m_fsFontStyle & (FontStyle.Italic)));
            }
            set
            {
                if (this.Italic != value)
                {
                    this.MarkForRender();
                    if (value)
                    {
                        m_fsFontStyle = m_fsFontStyle | FontStyle.Italic;
                    }
                    else
                    {
                        m_fsFontStyle = m_fsFontStyle & (~FontStyle.Italic);
                    }
                }
            }
        }
        public bool Underline
        {
            get
            {
                return (0 < (int)(m_fsFontStyle & (FontStyle.Underline)));
            }
            set
            {
                if (this.Underline != value)
                {
                    this.MarkForRender();
                    if (value)
                    {
                        m_fsFontStyle = m_fsFontStyle | FontStyle.Underline;
                    }
                    else
                    {
                        m_fsFontStyle = m_fsFontStyle & (~FontStyle.Underline);
                    }
                }
            }
        }
        protected internal override GraphicsPath CreateDrawingShape(Rectangle rectDest)
        {
            GraphicsPath gpShape = new GraphicsPath();

            FontFamily ffFont = null;
            bool bTemporary = false;
            try
            {
                //Create the font
                try
                {
                    // A family created here is owned by this method and disposed in the finally
                    // block.
                    ffFont = new FontFamily(this.m_strFace);
                    bTemporary = true;
                }
                catch (Exception)
                {
                    // A face that cannot be created falls back to the shared generic sans serif
                    // family, which is left undisposed because bTemporary stays false.
                    ffFont = FontFamily.GenericSansSerif;
                }



                using (StringFormat sfFont = new StringFormat(StringFormat.GenericDefault))
                {
                    Rectangle rectDisp = rectDest;
                    // Keeps a one-pixel margin; a 50-pixel-high surface gives a 48-pixel text box.
                    rectDisp.Inflate(-1, -1);

                    // The em size equals the box height in pixels, so the glyphs scale with the
                    // surface rather than with a point size.
                    using (Font fntDisplay = new Font(ffFont, rectDisp.Height, GraphicsUnit.Pixel))
                    {   //Estimate correction factor for ~size = 12
                        // If the font reports a line height of 55 for an em size of 48, the factor
                        // is 7 / 480, about 0.0146. The box then moves up by (int)(7 - 0.80) = 6
                        // pixels, so the visible glyphs fill more of the height.
                        float fltCorrection = (fntDisplay.Height - fntDisplay.Size) / (fntDisplay.Size * 10);

                        //Correction for ascenders not using the whole height of the text
                        rectDisp.Y -= (int)((fntDisplay.Height - fntDisplay.Size) - (fntDisplay.Height * fltCorrection));

                        //Configure the string format...
                        sfFont.Alignment = StringAlignment.Center;
                        sfFont.LineAlignment = StringAlignment.Near;
                        sfFont.Trimming = StringTrimming.EllipsisCharacter;
                        // NoClip lets glyphs that overhang the layout box stay in the path instead
                        // of being cut off.
                        sfFont.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip;

                        //Create the string graphics object
                        gpShape.AddString(this.m_strText, ffFont, (int)this.m_fsFontStyle, fntDisplay.Size, rectDisp, sfFont);
                        gpShape.CloseFigure();
                    }
                }


            }
            finally
            {   //Kill the object
                // Only a family created above is disposed; the generic family is never released
                // here.
                if (bTemporary && ffFont != null)
                {
                    ffFont.Dispose();
                    ffFont = null;
                }
            }

            return gpShape;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Unlike Box, always clips to the glyph path, so effects land only inside the letters; the
        /// base OnEndEffects resets the clip afterwards.
        /// </summary>
        protected override void OnBeginEffects(Graphics gSurface)
        {
            gSurface.Clip = new Region(this.GetDrawingShape(gSurface));
        }
        #endregion

        #region Data Model
        string m_strText = String.Empty;
        string m_strFace = "Arial";
        FontStyle m_fsFontStyle = FontStyle.Regular;
        #endregion
    }
}
