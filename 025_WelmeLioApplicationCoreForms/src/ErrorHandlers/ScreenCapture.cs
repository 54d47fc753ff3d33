/*
 * Handles an error by saving a JPEG capture of the primary screen to the error report location,
 * under the name "Screen Capture.jpg".
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Common;
using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;

namespace WelmeLio.ApplicationCore.Forms.ErrorHandlers
  {
  public class ScreenCapture : IErrorHandler
    {
    void IErrorHandler.ProcessError(Exception expError)
      {
      String strReportFile = String.Empty;
      strReportFile = ExecutionContextCommon.Current.MakeErrorReportLocation("Screen Capture.jpg");
      // The bitmap matches the primary screen's size, and copying from screen point 0,0 (the
      // primary screen's top-left) fills it with that screen.
      Bitmap printscreen = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
      try
        {
        using (Graphics graphics = Graphics.FromImage(printscreen))
          graphics.CopyFromScreen(0, 0, 0, 0, printscreen.Size);

        printscreen.Save(strReportFile, ImageFormat.Jpeg);
        }
      finally
        {
        // The bitmap is released even when the capture or the save throws.
        if (printscreen != null)
          printscreen.Dispose();
        }
      }
    }
  }
