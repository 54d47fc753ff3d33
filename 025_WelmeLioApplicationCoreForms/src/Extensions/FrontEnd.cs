/*
 * Builds window titles from the document name, product title and license holder, and brings a form
 * to the foreground while keeping its maximized or normal state.
 */
using System;
using System.Windows.Forms;
using WelmeLio.Core;
using WelmeLio.Core.Forms.Windows;
using WelmeLio.Windows.API.API;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.ApplicationCore.Forms.Extensions
  {
  /// <summary>
  /// Class for setting visual items based on ExecutionContext settings
  /// </summary>
  public static class FrontEnd
    {
    public static String MakeWindowTitle(this ExecutionContextForm contextForm, String strDocumentName, bool bDirty)
      {
      return (MakeWindowTitle(contextForm, contextForm.ProductName, strDocumentName, bDirty));
      } // MakeWindowTitle

    /// <summary>
    /// For document "Plan", marked dirty, with title "App" and licensee "X", the result is "Plan* -
    /// App - licensed to X". With no document the text starts at the title, and with no primary
    /// license it ends in "EVALUATION".
    /// </summary>
    public static String MakeWindowTitle(this ExecutionContextForm contextForm, String strWindowTitle, String strDocumentName, bool bDirty)
      {
      System.Text.StringBuilder   stringBuilder = new System.Text.StringBuilder();
      WelmeLio.ApplicationCore.Boot.Product.Licensing.License licCurrent;

      licCurrent = contextForm.PrimaryLicense;
      if (!(String.IsNullOrEmpty(strDocumentName)))
        {
        stringBuilder.Append(strDocumentName);
        if (bDirty)
          stringBuilder.Append("*");
        stringBuilder.Append(" - ");
        }
      stringBuilder.Append(strWindowTitle);
      stringBuilder.Append(" - ");
      if (licCurrent == null)
        stringBuilder.Append("EVALUATION");
      else
        {
        stringBuilder.Append("licensed to ");
        // An empty licensee falls back to the owner.
        stringBuilder.Append(String.IsNullOrEmpty(licCurrent.Licensee) ? licCurrent.Owner : licCurrent.Licensee);
        }

      return (stringBuilder.ToString());
      } // MakeWindowTitle

    public static void MakeFormVisible(Form formShow)
      {
      formShow.Show();
      // A maximized form is re-shown maximized, and any other state, including minimized, is shown
      // normal.
      if (formShow.WindowState == FormWindowState.Maximized)
        ControlHelper.ShowWindow(formShow, User32.CmdShow.ShowMaximized);
      else
        ControlHelper.ShowWindow(formShow, User32.CmdShow.ShowNormal);
      // Then the form is raised and given focus.
      ControlHelper.BringToFront(formShow);
      formShow.Activate();
      }
    } // FrontEnd
  }
