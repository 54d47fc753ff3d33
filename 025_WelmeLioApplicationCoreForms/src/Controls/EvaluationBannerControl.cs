/*
 * Builds the banner's layout in code and takes its text from ExecutionContextForm.Current, where
 * the application mode picks the wording. The two links either open the add-licence dialog or open
 * a web address taken from the primary licence or the supplier product.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Common.Scripting;
using WelmeLio.ApplicationCore.Forms.Dialogs;
using WelmeLio.Core.Forms.Windows;

namespace WelmeLio.ApplicationCore.Forms.Controls;

/// <summary>
/// The banner FormManger docks at the bottom of every tracked form while the licence mode is not
/// Full: the product logo, what the licence allows, and links to enter or buy a licence.
/// </summary>
public class EvaluationBannerControl : UserControl {
  readonly PictureBox _pbLogo = new PictureBox();
  readonly Label _lblProduct = new Label();
  readonly LinkLabel _llblEnterLicense = new LinkLabel();
  readonly LinkLabel _llblBuyLicense = new LinkLabel();

  public EvaluationBannerControl() {
    // Layout is suspended while the child controls are configured and added, then resumed without
    // forcing an immediate layout pass.
    SuspendLayout();
    BackColor = Color.OldLace;
    BorderStyle = BorderStyle.FixedSingle;

    _pbLogo.Dock = DockStyle.Left;
    _pbLogo.SizeMode = PictureBoxSizeMode.CenterImage;
    _pbLogo.Width = 48;

    _llblEnterLicense.Dock = DockStyle.Right;
    _llblEnterLicense.AutoSize = true;
    _llblEnterLicense.Padding = new Padding(6, 0, 6, 0);
    _llblEnterLicense.TextAlign = ContentAlignment.MiddleCenter;
    _llblEnterLicense.Text = "Enter License";
    _llblEnterLicense.LinkClicked += llblEnterLicense_LinkClicked;

    _llblBuyLicense.Dock = DockStyle.Right;
    _llblBuyLicense.AutoSize = true;
    _llblBuyLicense.Padding = new Padding(6, 0, 6, 0);
    _llblBuyLicense.TextAlign = ContentAlignment.MiddleCenter;
    _llblBuyLicense.Text = "Buy License";
    _llblBuyLicense.LinkClicked += llblBuyLicense_LinkClicked;

    _lblProduct.Dock = DockStyle.Fill;
    _lblProduct.TextAlign = ContentAlignment.MiddleLeft;
    _lblProduct.Font = new Font(Font.FontFamily, 10F, FontStyle.Bold);

    // Fill is added first so it takes what the docked sides leave.
    Controls.Add(_lblProduct);
    Controls.Add(_llblBuyLicense);
    // Docking is applied from the last-added control backwards, so Enter License takes the right
    // edge and Buy License sits to its left.
    Controls.Add(_llblEnterLicense);
    Controls.Add(_pbLogo);
    ResumeLayout(false);

    // This is called once here, so later mode changes need another call. If there is no current
    // context, the label keeps its empty text.
    RefreshProductText();
  }

  public Image ProductLogo {
    get {
      return _pbLogo.Image;
    }
    set {
      _pbLogo.Image = value;
    }
  }

  /// <summary>
  /// Rewrites the text from the current licence mode and primary licence.
  /// </summary>
  public void RefreshProductText() {
    ExecutionContextForm ecfContext = ExecutionContextForm.Current;
    if (ecfContext == null) {
      return;
    }

    License licCurrent = ecfContext.PrimaryLicense;
    string strText;
    // For example, in Evaluation mode with 12 days to expire the text reads "<product> -
    // EVALUATION - 12 days left". A null licence or a null DaysToExpire drops the suffix, and any
    // mode not listed gets "not licensed".
    switch (ecfContext.ApplicationMode) {
      case ApplicationMode.Evaluation:
        strText = ecfContext.ProductName + " - EVALUATION";
        if (licCurrent?.DaysToExpire != null) {
          strText += " - " + licCurrent.DaysToExpire + " days left";
        }
        break;
      case ApplicationMode.Lite:
        strText = ecfContext.ProductName + " Lite - some features are Pro only";
        break;
      case ApplicationMode.Free:
        strText = ecfContext.ProductName + " Free";
        break;
      default:
        strText = ecfContext.ProductName + " - not licensed";
        break;
    }
    _lblProduct.Text = strText;
  }

  void llblEnterLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
    AddLicenseDialog dlgLicense = new AddLicenseDialog();
    // The licence state is refreshed only when the dialog returns OK; cancelling changes nothing.
    if (dlgLicense.ShowDialog(FindForm()) == DialogResult.OK) {
      ExecutionContextForm.Current.RefreshLicenseState();
    }
  }

  void llblBuyLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
    License licCurrent = ExecutionContextForm.Current.PrimaryLicense;
    // With a primary licence, the opened address is the product link it builds for "Download".
    // Without one, the supplier product's company web address is opened instead.
    if (licCurrent != null) {
      Functions.OpenURL(licCurrent.MakeProductLink("Download"));
    }
    else {
      Functions.OpenURL(new TokenSupplierProduct(ExecutionContextForm.Current).CompanyWEBAddress);
    }
  }
}
