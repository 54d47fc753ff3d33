/*
 * Displays one licence's details in a single auto-sized label and flags whether the licence
 * matches a product code. Setting License or ProductCode rebuilds the text at once, so the two can
 * be set in either order. A mismatch adds a warning line and turns the text dark red.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;

namespace WelmeLio.ApplicationCore.Forms.Controls;

/// <summary>
/// Shows the details of one licence and whether it is for the product code given.
/// </summary>
public class ViewLicenseControl : UserControl {
  readonly Label _lblDetails = new Label();
  License _licShown;
  string _strProductCode = string.Empty;

  public ViewLicenseControl() {
    _lblDetails.AutoSize = true;
    _lblDetails.Location = new Point(3, 3);
    _lblDetails.Font = new Font(Font.FontFamily, 9F);
    Controls.Add(_lblDetails);
  }

  public License License {
    get {
      return _licShown;
    }
    set {
      _licShown = value;
      UpdateDetails();
    }
  }

  /// <summary>
  /// The product code the licence must be for (typically the app code, sometimes a component code).
  /// </summary>
  public string ProductCode {
    get {
      return _strProductCode;
    }
    set {
      // Null is stored as "", so a licence whose ProductCode is null never matches, since
      // string.Equals(null, "") is false.
      _strProductCode = value ?? string.Empty;
      UpdateDetails();
    }
  }

  /// <summary>
  /// Whether the licence shown is for the product code.
  /// </summary>
  public bool CorrectProduct => CheckProduct(_licShown);

  public bool CheckProduct(License licCheck) {
    // The comparison ignores ordinal case, so "ABC" matches "abc". A null licence never matches.
    return licCheck != null && string.Equals(licCheck.ProductCode, _strProductCode, StringComparison.OrdinalIgnoreCase);
  }

  void UpdateDetails() {
    if (_licShown == null) {
      _lblDetails.Text = "No license";
      _lblDetails.ForeColor = SystemColors.GrayText;
      return;
    }

    StringBuilder sbDetails = new StringBuilder();
    // Falls back to Owner when Licensee is null or empty.
    sbDetails.AppendLine("Licensee: " + (string.IsNullOrEmpty(_licShown.Licensee) ? _licShown.Owner : _licShown.Licensee));
    sbDetails.AppendLine("Product: " + _licShown.ProductName + " (" + _licShown.ProductCode + ")");
    sbDetails.AppendLine("Kind: " + _licShown.GetRoleDescription());
    sbDetails.AppendLine("Quantity: " + _licShown.Quantity);
    sbDetails.AppendLine("Issued: " + _licShown.DateIssued.ToShortDateString());
    sbDetails.AppendLine("Expires: " + (_licShown.DateExpires.HasValue ? _licShown.DateExpires.Value.ToShortDateString() : "never"));
    sbDetails.AppendLine("Status: " + _licShown.GetStatusDescription());
    // Until ProductCode is set it is "", so any licence with a non-empty code is reported as not
    // for the product.
    if (!CorrectProduct) {
      sbDetails.AppendLine();
      sbDetails.AppendLine("This license is not for " + _strProductCode);
    }

    _lblDetails.Text = sbDetails.ToString();
    // Dark red marks the wrong product; matching licences use the normal control text colour.
    _lblDetails.ForeColor = CorrectProduct ? SystemColors.ControlText : Color.DarkRed;
  }
}
