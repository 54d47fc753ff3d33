/*
 * Adds a GUI table to the base error report, listing each screen's device name, resolution and
 * primary flag, and the DPI of the referenced form.
 */
using System;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.Core.WEB;

namespace WelmeLio.ApplicationCore.Forms.ErrorHandlers
  {
  public class ErrorReportForms : ErrorReport
    {
    private readonly Form _frmRefererence;

    public ErrorReportForms(Exception expError, Form frmRefererence)
      : base(expError)
      {
      _frmRefererence = frmRefererence;
      }

    protected override void Compile(HtmlDocumentCompiler documentCompiler)
      {
      documentCompiler.TableOpen();
      Report_WriteTableSection(documentCompiler, "GUI");
      // Any failure while querying screens or creating graphics is swallowed, so the section may
      // stop partway, but the table is still closed after it.
      try
        {
        foreach (Screen screen in Screen.AllScreens)
          Report_WriteTableLine(documentCompiler, "Screen '" + screen.DeviceName + "'", screen.Bounds.Width + " x " + screen.Bounds.Height + (screen.Primary ? " (primary)" : String.Empty), false);

        using (System.Drawing.Graphics graphics = _frmRefererence.CreateGraphics())
          Report_WriteTableLine(documentCompiler, "DPI", graphics.DpiX + " x " + graphics.DpiY, false);
        }
      catch (Exception)
        {
        //Unsupported
        } // try
      documentCompiler.TableClose();
      } // Compile
    }
  }
