/*
 * Holds one license record with identity, licensee, product, dates, an owned option collection,
 * and the service domain and paths. The record can be reset to preset shipping, free or evaluation
 * states. It round-trips through XML: WriteXML emits one element per field with options in the
 * middle, and ReadXML walks elements until it reaches a Signature element. MakeValidationString
 * flattens the same fields into one lowercase, whitespace-free, colon-separated string. Property
 * setters run strings through CleanXmlString or CleanPath, while the Make methods assign fields
 * directly.
 */
#region Using Directives
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using WelmeLio.ApplicationCore.Boot.Product.Interface;
using WelmeLio.Core.Tools;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Common;
#endregion

namespace WelmeLio.ApplicationCore.Boot.Product.Version
  {
  public class LicenseRecord_v02 : ILicenseRecord, System.ICloneable, ILicenseRecordInt
    {
    #region Variables
    /// <summary>
    /// Defaults to 1 until a Make method, ReadXML or the setter changes it.
    /// </summary>
    private int _intQuantity = 1;
    private Guid _guidID;
    private string _strComputerID;
    private string _strIssuer;
    private string _strLicensee;
    private string _strEmail;
    private string _strProductName;
    private string _strProductCode;
    private DateTime _dtDateIssued;
    private DateTime? _dtDateExpires;
    private readonly LicenseOptionCollection _licenseOptions;
    private Uri _uriDomain;
    private string _strAPIRoot;
    private string _strProductPath;

    /// <summary>
    /// CleanPath strips these characters from both ends of a path: space, tab, backslash and
    /// forward slash.
    /// </summary>
    private readonly char[] _acTrim = " \t\\/".ToCharArray();
    #endregion

    #region Constructors
    /// <summary>
    /// Chains to the domain constructor with a default base URI.
    /// </summary>
    public LicenseRecord_v02() : this ("http://www.licensing.example")
      {
      }

    /// <summary>
    /// Throws from the Uri constructor if strDomain is not a valid absolute URI. The option
    /// collection receives this record as its owner.
    /// </summary>
    internal LicenseRecord_v02(string strDomain)
      {
      _strComputerID = string.Empty;
      _strIssuer = "Sample Software Apps";
      _uriDomain = new Uri(strDomain);
      _strProductPath = "Products";
      _strAPIRoot = "API/Product";
      _licenseOptions = new LicenseOptionCollection (this);
      }

    /// <summary>
    /// Reads the source through its public properties. It builds a new option collection owned by
    /// the copy, seeded from the source's options, instead of reusing the source's collection
    /// object.
    /// </summary>
    private LicenseRecord_v02 (LicenseRecord_v02 lrCopy)
      {
      _guidID = lrCopy.ID;
      _strComputerID = lrCopy._strComputerID;
      _strIssuer = lrCopy.Issuer;
      _strLicensee =lrCopy.Licensee;
      _strEmail = lrCopy.Email;
      _strProductName = lrCopy.ProductName;
      _strProductCode = lrCopy.ProductCode;
      _intQuantity = lrCopy.Quantity;
      _dtDateIssued = lrCopy.DateIssued;
      _dtDateExpires = lrCopy.DateExpires;
      _uriDomain = lrCopy.Domain;
      _strAPIRoot = lrCopy.APIRoot;
      _strProductPath = lrCopy.ProductPath;
      _licenseOptions = new LicenseOptionCollection (this, lrCopy.LicenseOptions);
      }
    #endregion

    #region ILicenseRecord Members
    /// <summary>
    /// RecordHelper.CreateRecord maps version 1 to this class.
    /// </summary>
    public int Version { get { return (1); } }

    public Guid ID
      {
      get { return _guidID; }
      set { _guidID = value; }
      }

    public string ComputerID
      {
      get { return _strComputerID; }
      set { _strComputerID = value.CleanXmlString(); }
      }

    public string Issuer
      {
      get { return _strIssuer; }
      internal set { _strIssuer = value.CleanXmlString(); }
    }

    public string Licensee
      {
      get { return _strLicensee; }
      set { _strLicensee = value.CleanXmlString(); }
      }

    public string Email
      {
      get { return _strEmail; }
      set { _strEmail = value.CleanXmlString(); }
      }

    public string ProductName
      {
      get { return _strProductName; }
      set { _strProductName = value.CleanXmlString(); }
      }

    public string ProductCode
      {
      get { return _strProductCode; }
      set { _strProductCode = value.CleanXmlString(); }
      }

    public int Quantity
      {
      get { return _intQuantity; }
      set { _intQuantity = value; }
      }

    public DateTime DateIssued
      {
      get { return _dtDateIssued; }
      set { _dtDateIssued = value; }
    }

    public DateTime? DateExpires
      {
      get { return _dtDateExpires; }
      set { _dtDateExpires = value; }
      }

    public ILicenseOptionCollection LicenseOptions
      {
      get { return _licenseOptions; }
      }

    public Uri Domain
      {
      get { return _uriDomain; }
      internal set { _uriDomain = value; }
    }

    public string APIRoot
      {
      get { return _strAPIRoot; }
      // Trimmed by CleanPath, so "/API/Product/" is stored as "API/Product", and null becomes an
      // empty string.
      internal set { _strAPIRoot = CleanPath (value); }
    }

    public string ProductPath
      {
      get { return _strProductPath; }
      set { _strProductPath = CleanPath (value); }
    }
    #endregion

    #region Functions
    #region Public Functions
    /// <summary>
    /// Make a copy of the record
    /// </summary>
    /// <returns>The copy</returns>
    public object Clone ()
      {
      return new LicenseRecord_v02 (this);
      }

    /// <summary>
    /// Validate the record
    /// </summary>
    /// <returns>true</returns>
    public bool Validate()
      {
      return true;
      }

    /// <summary>
    /// Makes a shipping version
    /// </summary>
    public void MakeShipping ()
      {
      // Shipping records carry no ID, no expiry and only the LITE option, with a fixed issue date.
      _guidID = Guid.Empty;
      _strLicensee = "Evaluator";
      _strEmail = "support@licensing.example";

      _dtDateIssued = DateTime.Parse ("01 Jan 2014 00:00:00 GMT");
      _dtDateExpires = null;

      _licenseOptions.Clear ();

      RecordHelper.AddOption_LITE (_licenseOptions);
      }

    /// <summary>
    /// Make a time-limited free version
    /// </summary>
    /// <param name="intDays">The number of days</param>
    public void MakeFree (int intDays)
      {
      // Both the record expiry and the FREE option expiry are issue time plus intDays, so
      // MakeFree(30) expires 30 days after now.
      _guidID = Guid.Empty;
      _strLicensee = "Anonymous";
      _strEmail = "support@licensing.example";

      _dtDateIssued = DateTime.Now;
      _dtDateExpires = _dtDateIssued + TimeSpan.FromDays (intDays);

      _licenseOptions.Clear ();

      RecordHelper.AddOption_FREE (_licenseOptions, _dtDateIssued + TimeSpan.FromDays (intDays));
      }

    /// <summary>
    /// Make a time-limited evaluation version
    /// </summary>
    /// <param name="strComputerID">Locking computer ID</param>
    /// <param name="intDays">The number of days</param>
    public void MakeEvaluation(string strComputerID, int intDays)
      {
      // Keeps an existing ID, so repeated evaluations on one record stay under the same ID. Only
      // an empty ID gets a new one.
      if (_guidID == Guid.Empty)
        _guidID = Guid.NewGuid ();

      // Assigned directly, so unlike the ComputerID setter this value does not pass through
      // CleanXmlString.
      _strComputerID = strComputerID;
      _strLicensee = "Evaluator";
      _strEmail = "support@licensing.example";

      _dtDateIssued = DateTime.Now;
      _dtDateExpires = _dtDateIssued + TimeSpan.FromDays (intDays);

      _licenseOptions.Clear ();

      RecordHelper.AddOption_PROLimited (_licenseOptions, _dtDateIssued + TimeSpan.FromDays (intDays));
      }

    /// <summary>
    /// Writes the complete record out in XML for signing and inclusion in a project file
    /// </summary>
    /// <param name="xmlWriter">The output</param>
    public void WriteXML(XmlWriter xmlWriter)
      {
      RecordHelper.WriteEntry (xmlWriter, "ID", ID.ToString());
      RecordHelper.WriteEntry (xmlWriter, "ComputerID", ComputerID);
      RecordHelper.WriteEntry (xmlWriter, "Issuer", Issuer);
      RecordHelper.WriteEntry (xmlWriter, "Licensee", Licensee);
      RecordHelper.WriteEntry (xmlWriter, "Email", Email);
      RecordHelper.WriteEntry (xmlWriter, "ProductName", ProductName);
      RecordHelper.WriteEntry (xmlWriter, "ProductCode", ProductCode);
      RecordHelper.WriteEntry (xmlWriter, "Quantity", Quantity.ToString (CultureInfo.InvariantCulture));

      // Dates are converted to UTC and written in RFC 1123 ("R") form, which keeps whole seconds
      // only. ReadXML parses them back with the invariant culture.
      RecordHelper.WriteEntry (xmlWriter, "DateIssued", DateIssued.ToUniversalTime().ToString ("R", CultureInfo.InvariantCulture));
      // A missing expiry is written as an empty element.
      RecordHelper.WriteEntry (xmlWriter, "DateExpires", DateExpires.HasValue ? DateExpires.Value.ToUniversalTime().ToString ("R", CultureInfo.InvariantCulture) : string.Empty);

      // Options are written between the dates and the domain fields, using the collection's own
      // format.
      _licenseOptions.WriteXML(xmlWriter);

      // URL-encoded on write and decoded by ReadXML before the setters run.
      RecordHelper.WriteEntry (xmlWriter, "Domain", Domain.AbsoluteUri.UrlEncode());
      RecordHelper.WriteEntry (xmlWriter, "APIRoot", APIRoot.UrlEncode());
      RecordHelper.WriteEntry (xmlWriter, "ProductPath", ProductPath.UrlEncode());
      }

    /// <summary>
    /// Reads the XML out from the specified reader
    /// </summary>
    /// <param name="xmlReader">The XML reader</param>
    /// <returns>Returns the name of the node when it stops</returns>
    public string ReadXML(XmlReader xmlReader)
      {
      // Holds the name of the element whose text is being read. It is cleared at each end tag, so
      // stray text after a closing tag is not assigned to the previous field.
      string strElement = string.Empty;

      while (xmlReader.Read())
        {
        switch (xmlReader.NodeType)
          {
          case XmlNodeType.Element:
            strElement = xmlReader.Name;

            switch (strElement)
              {
              // Hands the reader to the option collection, which consumes the Options content
              // itself.
              case "Options":
                _licenseOptions.ReadXML (xmlReader);
                break;

              // Stops early and returns "Signature", leaving the reader on that element for the
              // caller.
              case "Signature":
                return (strElement);
              }

            break;

          case XmlNodeType.EndElement:
            strElement = string.Empty;
            break;

          // Empty elements produce no Text node, so their fields keep the values they already had.
          // For example, an empty DateExpires leaves the current expiry unchanged rather than
          // setting null.
          case XmlNodeType.Text:
            switch (strElement)
              {
              case "ID":
                // Throws if the text is not a valid GUID. Quantity, the dates and Domain likewise
                // throw on malformed text.
                ID = new Guid (xmlReader.Value);
                break;

              case "ComputerID":
                ComputerID = xmlReader.Value;
                break;

              case "Issuer":
                Issuer = xmlReader.Value;
                break;

              case "Licensee":
                Licensee = xmlReader.Value;
                break;

              case "Email":
                Email = xmlReader.Value;
                break;

              case "ProductName":
                ProductName = xmlReader.Value;
                break;

              case "ProductCode":
                ProductCode = xmlReader.Value;
                break;

              case "Quantity":
                Quantity = int.Parse (xmlReader.Value, CultureInfo.InvariantCulture);
                break;

              case "DateIssued":
                DateIssued = DateTime.Parse (xmlReader.Value, CultureInfo.InvariantCulture);
                break;

              case "DateExpires":
                DateExpires = DateTime.Parse (xmlReader.Value, CultureInfo.InvariantCulture);
                break;

              case "Domain":
                // Goes through the internal setters for Domain and APIRoot, so values read here
                // replace the constructor defaults.
                Domain = new Uri (xmlReader.Value.UrlDecode());
                break;

              case "APIRoot":
                APIRoot = xmlReader.Value.UrlDecode ();
                break;

              case "ProductPath":
                ProductPath = xmlReader.Value.UrlDecode();
                break;
              }

            break;
          }
        }

      // Reached when the reader runs out of nodes without a Signature element. It returns the last
      // open element name, or empty if the last node was an end tag.
      return (strElement);
      }

    #endregion

    #region ILicenseRecordInt

    /// <summary>
    /// Explicit implementation that forwards to the internal method below.
    /// </summary>
    string ILicenseRecordInt.MakeValidationString()
      {
      return (MakeValidationString ());
      }

    /// <summary>
    /// Makes the validation string
    /// </summary>
    /// <returns>The validation string</returns>
    internal string MakeValidationString()
      {
      StringBuilder sbOut = new StringBuilder();
      Regex WS = new Regex(@"\s");

      // The order of fields is fixed. Changing it, or the separators, yields a different string
      // for the same record.
      sbOut.Append(_guidID);
      sbOut.Append(":");
      sbOut.Append(_strComputerID);
      sbOut.Append(":");
      sbOut.Append(_strIssuer);
      sbOut.Append(":");
      sbOut.Append(_strLicensee);
      sbOut.Append(":");
      sbOut.Append(_strEmail);
      sbOut.Append(":");
      sbOut.Append(_strProductName);
      sbOut.Append(":");
      sbOut.Append(_strProductCode);
      sbOut.Append(":");
      sbOut.Append(_intQuantity);
      sbOut.Append(":");
      // Dates become whole UTC seconds, so sub-second ticks from DateTime.Now do not change the
      // result after an "R" write/read round trip.
      sbOut.Append(_dtDateIssued.DateStamp());
      sbOut.Append(":");
      // The expiry segment and its colon appear only when an expiry is set.
      if (_dtDateExpires.HasValue)
        {
        sbOut.Append(_dtDateExpires.Value.DateStamp());
        sbOut.Append(":");
        }

      // The option collection appends its own part of the string.
      _licenseOptions.AddValidationString(sbOut);

      sbOut.Append(_uriDomain.AbsoluteUri);
      sbOut.Append(":");
      sbOut.Append(_strAPIRoot);
      sbOut.Append(":");
      sbOut.Append(_strProductPath);

      // remove whitespace
      return (WS.Replace(sbOut.ToString(), string.Empty).ToLowerInvariant());
      }
    #endregion

    #region Helpers

    private string CleanPath (string strIn)
      {
      // Null or empty input yields an empty string instead of passing null to Trim.
      if (string.IsNullOrEmpty (strIn))
        return (string.Empty);

      return (strIn.Trim (_acTrim));
      }
    #endregion

    #endregion
    }
  }
