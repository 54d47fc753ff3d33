/*
 * Wraps a license record with its signature and a computed status, and builds site, help, product
 * and API URLs from the record's domain. CreateLicense clones a record, applies the shipping or
 * regular rules in Check, signs it and validates it, while FromFile and FromCertificate parse the
 * XML form and then validate. Writing, reading, signing and verifying all go through
 * ILicenseRecordInt, so a record without that interface writes no record data, never gets a
 * signature and stays Unsigned. ValidationStatus is separate from Status and is set from inside
 * the assembly.
 */
using System;
using System.Globalization;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.ApplicationCore.Common.Local;
using WelmeLio.ApplicationCore.Common.Extensions;
using WelmeLio.ApplicationCore.Common.Licensing.Interface;
using WelmeLio.ApplicationCore.Common.Licensing.Record;
using WelmeLio.ApplicationCore.Common.Licensing.Helper;



namespace WelmeLio.ApplicationCore.Common.Licensing
{
public class License : IComparable<License>
  {
  public const string         ROLE_LITE      = "LITE";
  public const string         ROLE_FREE      = "FREE";
  public const string         ROLE_PRO_FULL  = "PRO_FULL";

  private ILicenseRecord      _lrData        = null;
  private LicenseStatus       _lsStatus      = default(LicenseStatus);
  /// <summary>
  /// Set only through the internal setter; nothing in this class computes it.
  /// </summary>
  private LicenseValidationStatus  _validationStatus = default(LicenseValidationStatus);
  private string              _strSignature  = String.Empty;



  private License(ILicenseRecord lrData, bool bShipping)
    {
    _lrData   = (ILicenseRecord)lrData.Clone();

    Check(bShipping);
    }



  private License()
    {
    }



  public Guid ID 
    { 
    get 
      { 
      return _lrData.ID;
      } 
    }



  public int Version 
    { 
    get 
      { 
      return _lrData.Version;
      } 
    }



  public string ComputerID 
    { 
    get 
      { 
      return _lrData.ComputerID;
      } 
    }



  public string Issuer 
    { 
    get 
      { 
      return _lrData.Issuer;
      } 
    }



  public string Licensee 
    { 
    get 
      { 
      return _lrData.Licensee;
      } 
    }



  public string Owner 
    { 
    get 
      { 
      return _lrData.Owner;
      } 
    }



  public string ProductName
    { 
    get 
      { 
      return _lrData.ProductName;
      } 
    }



  public string ProductCode 
    { 
    get 
      { 
      return _lrData.ProductCode;
      } 
    }



  public int Quantity 
    { 
    get 
      { 
      return _lrData.Quantity;
      } 
    }



  public DateTime DateIssued 
    { 
    get 
      { 
      return _lrData.DateIssued;
      } 
    }



  public DateTime? DateExpires 
    { 
    get 
      { 
      return _lrData.DateExpires;
      } 
    }



  public Uri Domain 
    { 
    get 
      { 
      return _lrData.Domain;
      } 
    }



  public string APIRoot
    {
    get
      {
      return _lrData.APIRoot;
      }
    }


  public string ProductPath
    {
    get
      {
      return _lrData.ProductPath;
      }
    }



  public string SiteURL
    {
    get
      {
      // Keeps only the scheme and host, so any path in Domain is dropped here.
      return _lrData.Domain.GetComponents(UriComponents.Scheme|UriComponents.Host, UriFormat.UriEscaped);
      }
    }



  public string DownloadURL
    {
    get
      {
      return this.MakeProductLink("Download");
      }
    }



  public string ProductURL
    {
    get
      {
      return this.MakeProductLink("Home");
      }
    }



  public LicenseStatus Status
    {
    get
      {
      return _lsStatus;
      }
    }



  public LicenseValidationStatus ValidationStatus
    {
    get
      {
      return _validationStatus;
      }
    internal set
      {
        _validationStatus = value;
      }
    }



  public string MakeSiteLink(string strLocationCode)
    {
    StringBuilder sbRet = new StringBuilder();

    // Always uses https, whatever scheme Domain holds.
    AppendDomain(      sbRet, true);
    sbRet.Append(      "StaticLink/Site/");
    sbRet.Append(      strLocationCode);

    return sbRet.ToString();
    }



  public string MakeHelpLink(string strTopic, string strLocationCode)
    {
    StringBuilder sbRet = new StringBuilder();

    this.AppendDomain(      sbRet, true);
    sbRet.Append(      "StaticLink/Help/");
    sbRet.Append(      strTopic);
    sbRet.Append(      "/");
    sbRet.Append(      strLocationCode);

    return sbRet.ToString();
    }



  public string MakeProductLink(string strLocationCode)
    {
    StringBuilder sbRet = new StringBuilder();

    this.AppendDomain(      sbRet, true);
    sbRet.Append(      "StaticLink/Product/");
    sbRet.Append(      this.ProductCode);
    sbRet.Append(      "/");
    sbRet.Append(      strLocationCode);

    return sbRet.ToString();
    }



  public string MakeProductLink(string strProductCode, string strLocationCode)
    {
    StringBuilder sbRet = new StringBuilder();

    this.AppendDomain(      sbRet, true);
    sbRet.Append(      "StaticLink/Product/");
    sbRet.Append(      strProductCode);
    sbRet.Append(      "/");
    sbRet.Append(      strLocationCode);

    return sbRet.ToString();
    }



  public string MakeProductResourceURL(string strEntryPoint)
    {
    StringBuilder sbRet = new StringBuilder();

    AppendDomain(      sbRet, true);
    sbRet.Append(      "ContentProduct/");
    sbRet.Append(      this.ProductCode);
    sbRet.Append(      '/');
    sbRet.Append(      strEntryPoint);

    return sbRet.ToString();
    }



  public string MakeProductWEBCallURL(string strEntryPoint, bool bSecure)
    {
    StringBuilder sbRet = new StringBuilder();

    AppendDomain(      sbRet, bSecure);
    // AppendDomain already ends in '/', so APIRoot follows it directly. bSecure chooses https or
    // http.
    sbRet.Append(      _lrData.APIRoot);
    sbRet.Append(      '/');
    sbRet.Append(      strEntryPoint);

    return sbRet.ToString();
    }



  public string MakeCompanyAnchor(string strName)
    {
    // Uses the full Domain URI, including its path, unlike SiteURL.
    return "<a href='" + _lrData.Domain.AbsoluteUri + "'>" + strName + "</a>";
    }



  public string MakeProductAnchor(string strName)
    {
    return "<a href='" + this.ProductURL + "'>" + strName + "</a>";
    }



  public string MakeOptionsList()
    {
    return _lrData.LicenseOptions.ToString();
    }



  public IEnumerable<ILicenseOption> OptionRoles()
    {
    return _lrData.LicenseOptions.OptionRoles();
    }



  public IEnumerable<ILicenseOption> ValidOptionRoles()
    {
    return _lrData.LicenseOptions.ValidOptionRoles();
    }



  public bool IsShipping()
    {
    // An empty ID marks a shipping license; Check sets it that way.
    return _lrData.ID == Guid.Empty;
    }



  public bool IsSigned()
    {
    // Covers every status reached after the signature verified; Unsigned and BadSignature are left
    // out.
    return _lsStatus == LicenseStatus.SignedValid || _lsStatus == LicenseStatus.SignedInvalid || _lsStatus == LicenseStatus.SignedBadComputerID;
    }



  public bool IsFull()
    {
    return _lrData.LicenseOptions.HaveOption(License.ROLE_PRO_FULL);
    }



  public int CompareTo(License other)
    {
    // The arguments are reversed, so product codes sort descending. Ties go to higher status, then
    // higher option weight, then later issue time.
    int  intRet = String.Compare(other._lrData.ProductCode, _lrData.ProductCode, StringComparison.OrdinalIgnoreCase);

    if(intRet == 0)
      {
      intRet      = (int)other.Status - (int)Status;

      if(intRet == 0)
        {
        intRet      = other._lrData.LicenseOptions.Weight - _lrData.LicenseOptions.Weight;

        if(intRet == 0)
          {
          intRet      = DateTime.Compare(other._lrData.DateIssued, _lrData.DateIssued);
          }
        }
      }

    return intRet;
    }



  public ILicenseRecord ExtractRecord()
    {
    return (ILicenseRecord)_lrData.Clone();
    }



  public override string ToString()
    {
    StringBuilder sbRet = new StringBuilder();

    sbRet.Append(_lrData.LicenseOptions.ToString().AddSpace());
    sbRet.Append(" - ");
    sbRet.Append(this.DateIssued.ToString("yyyy-MM-dd"));
    sbRet.Append(" (");
    sbRet.Append(this.Status.ToString().AddSpace());
    sbRet.Append(")");

    return sbRet.ToString();
    }



  public void SaveAs(String strFileName)
    {
    using(StreamWriter tw = new StreamWriter(strFileName, false, Encoding.UTF8))
      {
      this.Storage_SaveTo(tw);
      }
    }



  public string MakeCertificate(bool bEncoded)
    {
    StringBuilder sb = new StringBuilder();

    using(StringWriter sw = new StringWriter(sb))
      {
      this.Storage_SaveTo(sw);
      }

    if(bEncoded == true)
      {
      Byte[] bytes   = Encoding.UTF8.GetBytes(sb.ToString());

      sb.Length = 0;
      sb.Append(Convert.ToBase64String(bytes));

      // Same wrapping as ExecutionToken: 80-character lines, with a step of 82 to pass over each
      // inserted break.
      for(int idx = 80 ;idx < sb.Length ;idx += 82)
        {
        sb.Insert(idx, "\r\n");
        }
      }

    return sb.ToString();
    }



  public static License CreateLicense(ILicenseRecord lrData, bool bShipping, String strPrivateKey)
    {
    License lr = new License(lrData, bShipping);

    lr.Sign(strPrivateKey);
    lr.Validate();

    return lr;
    }



  public static License FromFile(String strFileName)
    {
    License lr = new License();

    using(FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
      using(StreamReader tr = new StreamReader(fs, Encoding.UTF8, true))
        {
        lr.Storage_LoadFrom(tr);
        }
      }

    lr.Validate();

    return lr;
    }



  public static License FromCertificate(string strCertificate, bool bEncoded)
    {
    License lrRet = null;

    if(String.IsNullOrEmpty(strCertificate))
      return lrRet;

    try
      {
      if(bEncoded)
        {
        // A failed Base64 decode is swallowed, so the original text is then parsed as plain XML
        // instead.
        try
          {
          Byte[] bytes = Convert.FromBase64String(strCertificate);

          strCertificate = Encoding.UTF8.GetString(bytes);
          }
        catch
          {
          }
        }

      lrRet = new License();

      using(StringReader sr = new StringReader(strCertificate))
        {
        lrRet.Storage_LoadFrom(sr);
        }

      lrRet.Validate();
      }
    catch(Exception)
      {
      lrRet = null;
      }

    return lrRet;
    }



  private StringBuilder AppendDomain(StringBuilder sbRet, bool bSecure)
    {
    string[] strs = _lrData.Domain.AbsoluteUri.Split('/');

    if(bSecure)
      sbRet.Append(Uri.UriSchemeHttps);
    else
      sbRet.Append(Uri.UriSchemeHttp);

    sbRet.Append("://");

    for(int idx = 1 ;idx < strs.Length ;idx += 1)
      {
      if(strs[idx].Length > 0)
        {
        sbRet.Append(strs[idx]);
        sbRet.Append('/');
        }
      }

    return sbRet;
    }

  private void Storage_SaveTo(TextWriter twTarget)
    {
    XmlWriter xw = null;

    try
      {
      // When the record lacks ILicenseRecordInt, the License element carries only Version and
      // Signature.
      ILicenseRecordInt  rw = _lrData as ILicenseRecordInt;
      XmlWriterSettings  xs = new XmlWriterSettings();

      xs.Indent            = true;
      xs.CloseOutput       = false;
      xs.ConformanceLevel  = System.Xml.ConformanceLevel.Fragment;

      xw = System.Xml.XmlWriter.Create(twTarget, xs);

      xw.WriteStartElement("License");

      xw.WriteAttributeString("Version", _lrData.Version.ToString(CultureInfo.InvariantCulture));

      if(rw != null)
        {
        rw.WriteXML(xw);
        }

      LicenseHelper.WriteEntry(xw, "Signature", _strSignature);

      xw.WriteEndElement();
      }
    finally
      {
      if(xw != null)
        {
        xw.Flush();
        xw.Close();
        xw = null;
        }
      }
    }



  private void Storage_LoadFrom(TextReader trSource)
    {
    XmlReader xr = null;

    try
      {
      XmlReaderSettings xs = new XmlReaderSettings();

      xs.IgnoreWhitespace = true;

      xr = System.Xml.XmlReader.Create(trSource, xs);

      while (xr.Read())
        {
        switch(xr.NodeType)
          { 
          case System.Xml.XmlNodeType.Element:
            // Each License element replaces the record, so the last one wins. Without one, no
            // record is set and the signature stays empty.
            if(xr.Name == "License")
              {
              string        strVersion = xr.GetAttribute("Version");
              ILicenseRecordInt  rw;
              int           intVersion = 0;

              int.TryParse(strVersion, out intVersion);

              // LicenseHelper chooses the record from the Version attribute, which is 0 when the
              // attribute is missing or non-numeric.
              _lrData = LicenseHelper.CreateRecord(intVersion);

              rw = _lrData as ILicenseRecordInt;

              if(rw != null)
                {
                rw.ReadXML(xr, out _strSignature);
                }
              }
          break;

          case System.Xml.XmlNodeType.EndElement:
          break;

          case System.Xml.XmlNodeType.Text:
          break;
          }
        }
      }
    finally
      {
      if(xr != null)
        {
        xr.Close();
        xr = null;
        }
      }
    }



  private void Sign(String strPrivateKey)
    { 
    ILicenseRecordInt  rw = _lrData as ILicenseRecordInt;

    // Without ILicenseRecordInt the signature stays empty, and Validate then reports Unsigned.
    if(rw != null)
      {
      _strSignature = LicenseHelper.CreateSignature(_lrData.Version, strPrivateKey, rw.MakeValidationString());
      }
    }



  private void Validate()
    {
    ILicenseRecordInt  rw = _lrData as ILicenseRecordInt;

    _lsStatus = LicenseStatus.Unsigned;

    if(!String.IsNullOrEmpty(_strSignature) && rw != null)
      {
      if(LicenseHelper.VerifySignature(_lrData.Version, _strSignature, rw.MakeValidationString()) == true)
        {
        _lsStatus = LicenseStatus.SignedValid;

        // A verified license is downgraded when none of its options reports IsValid.
        if(_lrData.LicenseOptions.Count(licenseOption => licenseOption.IsValid()) == 0)
          {
          _lsStatus = LicenseStatus.SignedInvalid;
          }

        // An empty ComputerID skips the machine check. Otherwise a mismatch, ignoring case,
        // overrides SignedInvalid because it is checked last.
        if(!String.IsNullOrEmpty(_lrData.ComputerID) && String.Compare(_lrData.ComputerID, MachineID.Local.ID, StringComparison.OrdinalIgnoreCase) != 0)
          {
          _lsStatus = LicenseStatus.SignedBadComputerID;
          }
        }
      else
        {
        _lsStatus = LicenseStatus.BadSignature;
        }
      }
    }



  private void Check(bool bShipping)
    {
    if(bShipping == true)
      {
      // LITE is tested first and loses its expiry; FREE keeps its expiry; any other shipping
      // license throws. A record with both LITE and FREE takes the LITE branch.
      if(_lrData.LicenseOptions.HaveOption(ROLE_LITE) == true)
        {
        _lrData.DateExpires = null;
        }
      else if(_lrData.LicenseOptions.HaveOption(ROLE_FREE) == false)
        {
        throw new ArgumentException("Shipping license must be LITE or FREE");
        }

      // The empty ID is what IsShipping tests, and the quantity is forced to 1.
      _lrData.ID          = Guid.Empty;
      _lrData.Quantity    = 1;
      }
    else
      {
      // A regular license keeps the ID it was given, or gets a new one when empty. It must carry
      // at least one valid option, or construction throws before signing.
      if(_lrData.ID == Guid.Empty)
        {
        _lrData.ID = Guid.NewGuid();
        }

      if(_lrData.LicenseOptions.Count(licenseOption => licenseOption.IsValid()) == 0)
        {
        throw new ArgumentException("License has no valid options");
        }
      }
    }
  }
}
