/*
 * Checks drawing helpers: the rendered Image of a Box shape, the SkiaSharp helpers for colour
 * transparency and SVG rasterising, and where ControlHelpLink places its link on a form. Only the
 * help-link test needs an STA thread.
 */
using System.Drawing;
using System.Windows.Forms;
using SkiaSharp;
using Svg.Skia;
using WelmeLio.Core.Forms.HelpStructure;
using WelmeLio.Core.Rendering.Imaging;
using WelmeLio.Core.Rendering.Shapes;
using WelmeLio.Core.Rendering.Shapes.Fill;
using Xunit;

namespace WinForms.Tests
{
    public class FormsDrawingTests
    {
        [Fact]
        public void SurfaceImageFollowsANewBackground()
        {
            using (Box boxShape = new Box(40, 40))
            {
                // With no border, the centre pixel at (20, 20) of the 40 by 40 box shows only the
                // background fill.
                boxShape.BorderWidth = 0;
                boxShape.Background = new Flat(Color.Red);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)boxShape.Image).GetPixel(20, 20).ToArgb());

                // Image is read again after the change and must give the blue fill, so the image
                // follows the new background.
                boxShape.Background = new Flat(Color.Blue);
                Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)boxShape.Image).GetPixel(20, 20).ToArgb());
            }
        }

        [Fact]
        public void SkiaHelperClearsTheColourInAnRgbaBitmapAndDrawsAnUnloadedSvg()
        {
            using (SKBitmap bmpSource = new SKBitmap(2, 1, SKColorType.Rgba8888, SKAlphaType.Unpremul))
            {
                bmpSource.SetPixel(0, 0, SKColors.Red);
                bmpSource.SetPixel(1, 0, SKColors.Blue);

                // Only pixels equal to red change: the first becomes SKColor(0), with every
                // channel zero, and the blue one is kept.
                SkiaHelper.MakeColorTransparent(bmpSource, SKColors.Red);

                Assert.Equal(new SKColor(0), bmpSource.GetPixel(0, 0));
                Assert.Equal(SKColors.Blue, bmpSource.GetPixel(1, 0));
            }

            // An SKSvg with no document loaded still renders. ToBitmap gives 100 by 100 pixels and
            // ToBitmapScaled(50) gives a width of 50.
            using (SKSvg svgEmpty = new SKSvg())
            using (SKBitmap bmpResult = svgEmpty.ToBitmap())
            using (SKBitmap bmpScaled = svgEmpty.ToBitmapScaled(50))
            {
                Assert.Equal(100, bmpResult.Width);
                Assert.Equal(100, bmpResult.Height);
                Assert.Equal(50, bmpScaled.Width);
            }
        }

        [Fact]
        public void HelpLinkStaysOnAFormWithALeftDockedPanel()
        {
            WinFormsTests.RunSta(() =>
            {
                using (Form frmTarget = new Form())
                {
                    frmTarget.ClientSize = new Size(300, 200);
                    frmTarget.Controls.Add(new Panel { Dock = DockStyle.Left, Width = 80 });

                    ControlHelpLink.AddHelpLink(frmTarget, "Topic", (frm, strID) => { });

                    // The expected top is 200 - 13 - 10 = 177, taken from the client height alone,
                    // so the 80-pixel left-docked panel does not move the link. The link is found
                    // by its control name.
                    Assert.Equal(200 - 13 - 10, frmTarget.Controls["_helpLink_"].Top);
                }
            });
        }
    }
}
