/*
 * Holds the fields of a product license and turns them into one canonical validation string. Text
 * setters pass input through XML string cleaning and path setters through CleanPath, while the
 * constructors fill fields directly. MakeShipping and MakeEvaluation overwrite the ID, type,
 * licensee, email and dates to produce built-in licenses. MakeValidationString joins the fields
 * into a colon-separated, lowercase line with all whitespace removed.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Common;
using System.Security.Cryptography;

namespace WelmeLio.ApplicationCore.Common.Product
{
  public class LicenseRecord
  {
    private
    Guid _guidID;

    
    // NOTE: this 'IssuedBy' refers to the MAIN BUSINESS where we have the master license
    private
    string _strIssuer;

    private
    string _strLicensee;

    private
    string _strEmail;

    private
    string _strProductName;

    private
    string _strProductCode;

    private
    LicenseType _lcType;

    private
    int _intQuantity = 1;

    private
    DateTime _dtDateIssued;
    
    /// <summary>
    /// Null means the license has no expiry; MakeValidationString then leaves the expiry segment
    /// out entirely.
    /// </summary>
    private
    DateTime? _dtDateExpires;

    private
    Uri _uriDomain;

    private
    string _strSiteRoot;

    private
    string _strProductRoot;

    private
    string _strAPIRoot;

    private
    string _strProductPath;


    // CleanPath - remove any accidentaly added slashes at beginning and / or end of path
    private
    char[] _acTrim = " \t\\/".ToCharArray();


    //============
    public
    LicenseRecord() 
    {
      // NOTE: DO NOT MERELY COPY _guidID because licencees get a new one with their keys
      _strIssuer = "Vendor Software";
      // These defaults are written straight to the fields, so they bypass the cleaning that the
      // matching setters would apply.
      _uriDomain = new Uri("http://www.vendor.example");
      _strSiteRoot = "WelmeLio";
      _strProductPath = "WelmeLio/Products";
      _strAPIRoot = "AppDirect/Product";
    } // LicenseRecord

    public
    LicenseRecord(LicenseRecord lrCopy) // copy constructor
    {
      // Every field is copied, including the ID, and the new record refers to the same Uri
      // instance as the source.
      _guidID         = lrCopy._guidID;
      _strIssuer      = lrCopy._strIssuer;
      _strLicensee    = lrCopy._strLicensee;
      _strEmail       = lrCopy._strEmail;
      _strProductName = lrCopy._strProductName;
      _strProductCode = lrCopy._strProductCode;
      _lcType         = lrCopy._lcType;
      _intQuantity    = lrCopy._intQuantity;
      _dtDateIssued   = lrCopy._dtDateIssued;
      _dtDateExpires  = lrCopy._dtDateExpires;
      _uriDomain      = lrCopy._uriDomain;
      _strSiteRoot    = lrCopy._strSiteRoot;
      _strProductRoot = lrCopy._strProductRoot;
      _strAPIRoot     = lrCopy._strAPIRoot;
      _strProductPath = lrCopy._strProductPath; 
    } // LicenseRecord copy constructor
    //============


    //============
    // Properties
    //============
    //------------
    public 
    Guid ID
    {
      get { return _guidID; }
      set { _guidID = value; }
    }

    public 
    string Issuer 
    { 
      get { return _strIssuer; } 
      // Issuer, Domain, SiteRoot and APIRoot have setters internal to this assembly, unlike the
      // other properties.
      internal set { _strIssuer = XmlSerialization.CleanXmlString(value); }
    }

    public 
    string Licensee 
    { 
      get { return _strLicensee; } 
      set { _strLicensee = XmlSerialization.CleanXmlString(value); }
    }


    public 
    string Email 
    { 
      get { return _strEmail; } 
      set { _strEmail = XmlSerialization.CleanXmlString(value); }
    }


    public 
    string ProductName 
    { 
      get { return _strProductName; } 
      set { _strProductName = XmlSerialization.CleanXmlString(value); }
    }


    public 
    string ProductCode 
    { 
      get { return _strProductCode; } 
      set { _strProductCode = XmlSerialization.CleanXmlString(value); }
    }


    public 
    LicenseType Type 
    { 
      get { return _lcType; } 
      set { _lcType = value; }
    }
    
    public
    int Quantity
    {
      get { return _intQuantity; }
      set { _intQuantity = value; } 
    }

    public 
    DateTime DateIssued 
    { 
      get { return _dtDateIssued; } 
      set { _dtDateIssued = value; }
    }

    public 
    DateTime? DateExpires 
    { 
      get { return _dtDateExpires; } 
      set { _dtDateExpires = value; }
    }

    public 
    Uri Domain 
    { 
      get { return _uriDomain; }
      internal set { _uriDomain = value; }
    }


    public 
    string SiteRoot 
    { 
      get { return _strSiteRoot; }
      internal set { _strSiteRoot = CleanPath(value); }
    }


    public 
    string ProductRoot 
    { 
      get { return _strProductRoot; } 
      // Path setters turn null or empty input into an empty string through CleanPath.
      set { _strProductRoot = CleanPath(value); }
    }


    public 
    string APIRoot 
    { 
      get { return _strAPIRoot; }
      internal set { _strAPIRoot = CleanPath(value); }
    }


    public 
    string ProductPath 
    { 
      get { return _strProductPath; } 
      set { _strProductPath = CleanPath(value); }
    }
    //============


    //============
    public
    bool Validate()
    {
      return true;
    } // Validate


    public
    void MakeShipping(LicenseType licenseType) // must be syntax accurate
    {
      // Shipping licenses carry the empty ID, which MakeEvaluation replaces with a fresh one.
      _guidID = System.Guid.Empty;

      // Beta is kept, and any other requested type, Personal or Professional included, becomes
      // Evaluation.
      switch (licenseType)
      {
        case LicenseType.Beta:
          _lcType = LicenseType.Beta;
          break;

        default:
          _lcType = LicenseType.Evaluation;
          break;
      } // switch

      _strLicensee    = "Evaluator";
      _strEmail       = "support@vendor.example";
      // Because of its GMT designator, Parse returns this fixed date as local time. DateStamp
      // converts it back to UTC, so the stamp does not depend on the machine's time zone.
      _dtDateIssued   = DateTime.Parse("01 Jan 2012 00:00:00 GMT", CultureInfo.InvariantCulture);
      _dtDateExpires  = null;      
    } // MakeShipping
    
    public
    void MakeEvaluation(LicenseType licenseType, double dblDays) // must be syntax accurate
    {
      // An existing non-empty ID is kept, so only a record still carrying the empty ID receives a
      // new one.
      if (_guidID == System.Guid.Empty)
        _guidID = Guid.NewGuid();

      switch (licenseType)
      {
        case LicenseType.Beta:
          _lcType = LicenseType.Beta;
          break;

        default:
          _lcType = LicenseType.Evaluation;
          break;
      } // switch

      
      _strLicensee    = "Evaluator";
      _strEmail       = "support@vendor.example";
      _dtDateIssued   = DateTime.Now;
      // Expiry is measured from the issue time; for example, 30 days gives an expiry 720 hours
      // later and 0.5 gives 12 hours.
      _dtDateExpires  = _dtDateIssued + TimeSpan.FromDays(dblDays);
    } // MakeEvaluation


    //============
    internal
    string MakeValidationString() // MUST be carefull with format=syntax  
    {
      StringBuilder sbValidation;
      Regex regWhiteSpace = new Regex(@"\s"); // white space

      sbValidation = new StringBuilder();

      // Field order and the colon separators define the layout. A Guid is appended in its
      // hyphenated form, and the enum as its name, for example Evaluation.
      sbValidation.Append(_guidID);
      sbValidation.Append(":");
      sbValidation.Append(_strIssuer);
      sbValidation.Append(":");
      sbValidation.Append(_strLicensee);
      sbValidation.Append(":"); 
      sbValidation.Append(_strEmail);
      sbValidation.Append(":"); 
      sbValidation.Append(_strProductName);
      sbValidation.Append(":");
      sbValidation.Append(_strProductCode);
      sbValidation.Append(":");
      sbValidation.Append(_lcType);
      sbValidation.Append(":");
      sbValidation.Append(_intQuantity);
      sbValidation.Append(":");
      sbValidation.Append(DateStamp(_dtDateIssued));
      sbValidation.Append(":");

      // NOTE: indicator for Expired or not-Expired !!!

      if (_dtDateExpires != null)
      {
        // With an expiry the line has one more segment than without, so having an expiry at all
        // changes the string.
        sbValidation.Append(DateStamp((DateTime) _dtDateExpires));      
        sbValidation.Append(":");     
      }

      // AbsoluteUri gives the Uri's normalised form, which includes a trailing slash after a bare
      // host.
      sbValidation.Append(_uriDomain.AbsoluteUri);
      sbValidation.Append(":");
      sbValidation.Append(_strSiteRoot);
      sbValidation.Append(":");
      sbValidation.Append(_strProductRoot);
      sbValidation.Append(":");
      sbValidation.Append(_strAPIRoot);
      sbValidation.Append(":");
      sbValidation.Append(_strProductPath);

      // All whitespace is removed, including inside names, and the result is lowercased, so a
      // licensee of 'Team A' and one of 'teama' produce the same segment.
      return regWhiteSpace.Replace(sbValidation.ToString(), "").ToLower();  
    } // MakeValidationString
    //============

    //============
    private
    long DateStamp(DateTime dtSource)
    {
      // Converts to UTC and counts whole seconds since the start of year 1. Integer division drops
      // the remainder, so 25,000,000 ticks give 2.
      return dtSource.ToUniversalTime().Ticks / TimeSpan.TicksPerSecond;      
    } // DateStamp

    private 
    string CleanPath(string strIn)
    {
      if (string.IsNullOrEmpty(strIn))
        return string.Empty;

      // Spaces, tabs and both kinds of slash are trimmed from the two ends only, so '
      // /Products/App\ ' becomes 'Products/App'.
      return strIn.Trim(_acTrim);
    } // CleanPath
    //============


  } // LicenseRecord
  //------------
} // WelmeLio.ApplicationCore.Common.Product
