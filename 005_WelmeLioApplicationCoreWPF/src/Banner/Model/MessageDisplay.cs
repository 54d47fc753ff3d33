/*
 * Holds one banner message: product code, resolved title, text, link and the icon to render.
 */
using System.Windows.Media;

namespace WelmeLio.ApplicationCore.WPF.Banner.Model
{
  public class MessageDisplay
  {
    public string Code { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public string LinkURL { get; set; }

    // Render Options
    public ImageSource Icon { get; set; }
  }
}
