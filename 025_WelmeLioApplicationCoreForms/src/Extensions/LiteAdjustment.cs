/*
 * Turns a button into a locked-feature prompt when the current context lacks the role. The button
 * then shows a warning icon and "Pro Only", and its click opens the product download link in place
 * of the given handler.
 */
using System;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Forms.Properties;

namespace WelmeLio.ApplicationCore.Forms.Extensions
  {
  /// <summary>
  /// Changes buttons to alert of a locked feature and change where
  /// they will go
  /// </summary>
  public static class LiteAdjustment
    {
    public const String PRO_ONLY_TEXT = "Pro Only";

    public static void CheckButton(String strRole, Button btnCheck, EventHandler clickHandler)
      {
      String strAlert = null;
      if (!ExecutionContextForm.Current.HasRoleAny(strRole))
        strAlert = PRO_ONLY_TEXT;

      if (!String.IsNullOrEmpty(strAlert))
        {
        btnCheck.Image       = Resources.Key_warning;
        btnCheck.Text        = strAlert;
        btnCheck.ImageAlign  = System.Drawing.ContentAlignment.MiddleLeft;
        btnCheck.TextAlign   = System.Drawing.ContentAlignment.MiddleRight;
        // Clearing DialogResult stops a click from closing the dialog that holds the button.
        btnCheck.DialogResult= DialogResult.None;

        // Only the given handler is removed; if it was never attached, the removal does nothing.
        btnCheck.Click      -= clickHandler;
        btnCheck.Click      += btnCheck_Click;
        } // if
      }

    static void btnCheck_Click(object sender, EventArgs e)
      {
      WelmeLio.ApplicationCore.Boot.Product.Licensing.License licCurrent = ExecutionContextForm.Current.PrimaryLicense;
      // Without a primary license, the click does nothing.
      if (licCurrent != null)
        WelmeLio.Core.Forms.Windows.Functions.OpenURL(licCurrent.MakeProductLink("Download"));
      }
    }
  }
