/*
 * Provides a tool strip with a transparent back color whose renderer skips the background, border
 * and grip, so the parent shows through behind the items. Other strips using this renderer type
 * still get normal professional rendering.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls
{
    public class ToolStripTransparent : ToolStrip
    {
        public ToolStripTransparent()
        {
            BackColor = Color.Transparent;
            Renderer = new CleanBackgroundRenderer();
        }

        /// <summary>
        /// Each override checks the strip's type, so only ToolStripTransparent instances lose these
        /// parts.
        /// </summary>
        private class CleanBackgroundRenderer : ToolStripProfessionalRenderer
        {
            internal CleanBackgroundRenderer()
            {
                // Turning off rounded edges keeps the professional renderer from shaping the
                // strip's corners.
                RoundedEdges = false;
            }

            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                if (!(e.ToolStrip is ToolStripTransparent))
                {
                    base.OnRenderToolStripBackground(e);
                }
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                if (!(e.ToolStrip is ToolStripTransparent))
                {
                    base.OnRenderToolStripBorder(e);
                }
            }

            protected override void OnRenderGrip(ToolStripGripRenderEventArgs e)
            {
                if (!(e.ToolStrip is ToolStripTransparent))
                {
                    base.OnRenderGrip(e);
                }
            }
        }
    }
}
