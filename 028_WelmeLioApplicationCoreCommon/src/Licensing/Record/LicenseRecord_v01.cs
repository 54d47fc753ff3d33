/*
 * The version 0 license record. It holds the issuer, licensee, product, type, quantity, dates and
 * service locations, and writes them as XML elements. It reads them back until the closing License
 * element and builds the lowercase, whitespace-free string that the license signature covers.
 * Property setters tidy their input, and ReadXML assigns through them, so it stores cleaned
 * values. The option list is derived from the license type on first access and cached until Type
 * changes. The Make methods reset the record to fixed shipping, free or evaluation values.
 * ComputerID is not kept, and Validate accepts every record.
 */
#region Using Directives

using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Xml;

using WelmeLio.ApplicationCore.Common.Licensing.Interface;
using WelmeLio.ApplicationCore.Common.Licensing.Helper;

using WelmeLio.Core.WEB.Common;

#endregion // Using Directives

namespace WelmeLio.ApplicationCore.Common.Licensing.Record
{
    // V1.0 - No changes made for Downgrade
    // v1.1 - Added APIRoot to the string
    // v1.2 - Added ProductPath to the string
    public class LicenseRecord_v01 : ILicenseRecord, ICloneable, ILicenseRecordInt
    {
        #region Cache Variables

        /// <summary>
        /// Assigned only by the copy constructor, which copies it from another record, so Version
        /// reports 0, the number that LicenseHelper.CreateRecord maps to this class.
        /// </summary>
        private readonly int _intVersion;

        #endregion // Cache Variables

        #region Data Variables

        private Guid _guidID;

            // Issuer Details
        private string _strIssuer;

            // Customer Details
        private string _strLicensee;
        private string _strOwner;

            // License Details
        private string _strProductName;
        private string _strProductCode;
        private LicenseType _lcType;
        /// <summary>
        /// Starts at 1, so a record built in code counts one unit unless Quantity is set.
        /// </summary>
        private int _intQuantity = 1;
        private DateTime _dtDateIssued;
        /// <summary>
        /// Null means no expiry; the value is then left out of the validation string and written as
        /// an empty element.
        /// </summary>
        private DateTime? _dtDateExpires;

            // Drived Details
        private LicenseOptionCollection _licenseOptions;

            // Service Locations
        private Uri _uriDomain;
        /// <summary>
        /// The path fields are trimmed by CleanPath whenever they are set through their properties.
        /// </summary>
        private string _strSiteRoot;
        private string _strProductRoot;
        private string _strAPIRoot;
        private string _strProductPath;

        #endregion // Data Variables

        #region Cache Methods

        /// <summary>
        /// Uses the default vendor domain; ID, licensee, owner, product and dates stay unset until
        /// ReadXML or a Make method fills them.
        /// </summary>
        public LicenseRecord_v01()
            : this("http://www.vendor.example")
        {
        }

        /// <summary>
        /// The characters CleanPath strips from both ends: space, tab, backslash and slash. As a
        /// field initializer it is set before any constructor body runs, even though it is declared
        /// after the first constructor.
        /// </summary>
        readonly char[] _acTrim = " \t\\/".ToCharArray();

        internal LicenseRecord_v01(string strDomain)
        {
            _strIssuer = "Example Vendor";

            // Throws UriFormatException when strDomain is not an absolute URI.
            _uriDomain = new Uri(strDomain);
            _strSiteRoot = string.Empty;
            _strProductRoot = string.Empty;
            _strProductPath = "Products";

            _strAPIRoot = "AppDirect/Product";
        }

        /// <summary>
        /// Copies every data field but not the option cache, so the clone rebuilds its options from
        /// its own type on first access.
        /// </summary>
        private LicenseRecord_v01(LicenseRecord_v01 lrCopy)
        {
                // Cache Variables
            _intVersion = lrCopy._intVersion;

                // Data Variables
            _guidID = lrCopy.ID;

            _strIssuer = lrCopy.Issuer;

            _strLicensee = lrCopy.Licensee;
            _strOwner = lrCopy.Owner;

            _strProductName = lrCopy.ProductName;
            _strProductCode = lrCopy.ProductCode;
            _lcType = lrCopy.Type;
            _intQuantity = lrCopy.Quantity;

            _dtDateIssued = lrCopy.DateIssued;
            _dtDateExpires = lrCopy.DateExpires;

            _uriDomain = lrCopy.Domain;
            _strSiteRoot = lrCopy.SiteRoot;
            _strProductRoot = lrCopy.ProductRoot;
            _strAPIRoot = lrCopy.APIRoot;
            _strProductPath = lrCopy.ProductPath;
        }

        #endregion // Cache Methods

        #region Public Properties

        #region ILicenseRecord Members

        public int Version
        { get { return _intVersion; } }

        public Guid ID
        {
            get { return _guidID; }
            set { _guidID = value; }
        }

        /// <summary>
        /// This record format stores no computer ID: reads give an empty string and assignments are
        /// dropped, so the ID is also absent from the XML and the validation string.
        /// </summary>
        public string ComputerID
        {
            get { return string.Empty; }
            set { } // Ignored
        }

        public string Issuer
        {
            get { return _strIssuer; }
            // The setter is internal, so outside the library the issuer comes only from the
            // constructor default or from ReadXML.
            internal set
            { _strIssuer = XmlSerialization.CleanXmlString(value); }
        }

        public string Licensee
        {
            get { return _strLicensee; }
            // As with the other text setters, the value passes through CleanXmlString before it is
            // stored, and that stored form is what gets signed.
            set
            { _strLicensee = XmlSerialization.CleanXmlString(value); }
        }

        public string Owner
        {
            get { return _strOwner; }
            set
            { _strOwner = XmlSerialization.CleanXmlString(value); }
        }

        public string ProductName
        {
            get { return _strProductName; }
            set
            { _strProductName = XmlSerialization.CleanXmlString(value); }
        }

        public string ProductCode
        {
            get { return _strProductCode; }
            set
            { _strProductCode = XmlSerialization.CleanXmlString(value); }
        }

        public LicenseType Type
        {
            get { return _lcType; }
            set
            {
                // Assigning the same type keeps the cached options; a different type drops them,
                // so CheckOptions rebuilds the list for the new type.
                if (this._lcType != value)
                {
                    this._lcType = value;
                    this._licenseOptions = null;
                }
            }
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
            set { this._dtDateExpires = value; }
        }

        public ILicenseOptionCollection LicenseOptions
        {
            get
            {
                // Builds the options on first read, so the returned collection reflects the type
                // at that moment.
                CheckOptions();

                return _licenseOptions;
            }
        }

        public Uri Domain
        {
            get { return _uriDomain; }
            internal set { _uriDomain = value; }
        }

        public string SiteRoot
        {
            get { return _strSiteRoot; }
            // Trimmed with CleanPath; for example, " /api/v1/ " is stored as api/v1, and null is
            // stored as an empty string.
            internal set { _strSiteRoot = CleanPath(value); }

        }

        public string ProductRoot
        {
            get { return _strProductRoot; }
            set { this._strProductRoot = CleanPath(value); }
        }

        public string APIRoot
        {
            get { return _strAPIRoot; }
            internal set { _strAPIRoot = CleanPath(value); }
        }

        public string ProductPath
        {
            get { return _strProductPath; }
            set { _strProductPath = CleanPath(value); }
        }

        #endregion

        #endregion // Public Properties

        #region Public Methods

        #region ICloneable Members

        /// <summary>
        /// Returns a separate record built by the copy constructor; see that constructor for what
        /// is not copied.
        /// </summary>
        public object Clone()
        {
            return new LicenseRecord_v01(this);
        }

        #endregion

        #region ILicenseRecord Members

        public bool Validate()
        {
            // Every v01 record passes; no field is checked.
            return true;
        }

        public void MakeShipping()
        {
            // Sets a fixed evaluation placeholder with an empty ID, no expiry and a fixed issue
            // date parsed from a GMT string, which DateTime.Parse converts to local time.
            _guidID = Guid.Empty;
            _lcType = LicenseType.Evaluation;
            _strLicensee = "Evaluator";
            _strOwner = "support@vendor.example";

            _dtDateIssued = DateTime.Parse("01 Jan 2012 00:00:00 GMT");
            _dtDateExpires = null;
        }

        public void MakeFree(int? intDays)
        {
            // A null day count means the free license never expires; otherwise it expires that
            // many days after now, so 30 gives an issue time of now and an expiry 30 days later,
            // in local time.
            this._guidID = Guid.Empty;
            this._lcType = LicenseType.Free;
            this._strLicensee = "Anonymous";
            this._strOwner = "support@vendor.example";
            this._dtDateIssued = DateTime.Now;

            if (intDays == null)
                this._dtDateExpires = null;
            else
                this._dtDateExpires = this._dtDateIssued + TimeSpan.FromDays(intDays.Value);
        }

        public void MakeEvaluation(string strMachineID, int intDays)
        {
            // An existing ID is kept, so running an evaluation again reuses it; a new GUID is made
            // only when the ID is empty.
            if (_guidID == Guid.Empty)
                _guidID = Guid.NewGuid();

            _lcType = LicenseType.Evaluation;
            _strLicensee = "Evaluator";
            _strOwner = "support@vendor.example";
            _dtDateIssued = DateTime.Now;
            // Dates are in local time; for example, intDays of 14 sets the expiry exactly 14 days
            // after this call.
            _dtDateExpires = _dtDateIssued + TimeSpan.FromDays(intDays);
        }

        public void WriteXML(XmlWriter xmlWriter)
        {
            // Writes child elements only, in a fixed order, with no version, signature or
            // enclosing element; Type is written as its enum name and Quantity in invariant
            // digits.
            LicenseHelper.WriteEntry(xmlWriter, "ID", ID.ToString());
            LicenseHelper.WriteEntry(xmlWriter, "Issuer", Issuer);
            LicenseHelper.WriteEntry(xmlWriter, "Licensee", Licensee);
            LicenseHelper.WriteEntry(xmlWriter, "Owner", Owner);
            LicenseHelper.WriteEntry(xmlWriter, "ProductName", ProductName);
            LicenseHelper.WriteEntry(xmlWriter, "ProductCode", ProductCode);
            LicenseHelper.WriteEntry(xmlWriter, "Type", Type.ToString());
            LicenseHelper.WriteEntry(xmlWriter, "Quantity", Quantity.ToString(CultureInfo.InvariantCulture));

            // Dates are written in UTC in the RFC1123 R format, which keeps whole seconds, so the
            // validation stamp is the same after the record is read back.
            LicenseHelper.WriteEntry(xmlWriter, "DateIssued", DateIssued.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));
            LicenseHelper.WriteEntry(xmlWriter, "DateExpires",
                DateExpires == null ? String.Empty : DateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));

            LicenseHelper.WriteEntry(xmlWriter, "Domain", URLHelper.UrlEncode(Domain.AbsoluteUri));
            LicenseHelper.WriteEntry(xmlWriter, "SiteRoot", URLHelper.UrlEncode(SiteRoot));
            LicenseHelper.WriteEntry(xmlWriter, "ProductRoot", URLHelper.UrlEncode(ProductRoot));
            LicenseHelper.WriteEntry(xmlWriter, "APIRoot", URLHelper.UrlEncode(APIRoot));
            LicenseHelper.WriteEntry(xmlWriter, "ProductPath", URLHelper.UrlEncode(ProductPath));
        }

        public void ReadXML(XmlReader xmlReader, out string signature)
        {
            // Name of the element whose text is expected next; it is cleared at each end tag, so
            // stray text between elements is ignored.
            string strFound = String.Empty;

            // Stays empty when no Signature element is found.
            signature = String.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            strFound = xmlReader.Name;
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            strFound = String.Empty;

                            // Stops at the closing License element and leaves the reader on it;
                            // without that element, the loop reads to the end of the input.
                            if (xmlReader.Name == "License")
                                return;
                            break;
                        }
                    // Only Text nodes are handled, so an empty element leaves its property
                    // unchanged, and CDATA and whitespace nodes are skipped.
                    case XmlNodeType.Text:
                        {
                            switch (strFound)
                            {
                                case "ID":
                                    {
                                        // new Guid, Enum.Parse, Int32.Parse and DateTime.Parse
                                        // below throw on malformed text and stop the read part way
                                        // through, with the earlier fields already assigned.
                                        ID = new Guid(xmlReader.Value);
                                        break;
                                    }
                                case "Issuer":
                                    {
                                        Issuer = xmlReader.Value;
                                        break;
                                    }
                                case "Licensee":
                                    {
                                        Licensee = xmlReader.Value;
                                        break;
                                    }
                                // Email is read as an alias for Owner.
                                case "Email":
                                case "Owner":
                                    {
                                        Owner = xmlReader.Value;
                                        break;
                                    }
                                case "ProductName":
                                    {
                                        ProductName = xmlReader.Value;
                                        break;
                                    }
                                case "ProductCode":
                                    {
                                        ProductCode = xmlReader.Value;
                                        break;
                                    }
                                case "Type":
                                    {
                                        // Goes through the Type setter, so a changed type clears
                                        // the cached options.
                                        Type = (LicenseType)Enum.Parse(typeof(LicenseType), xmlReader.Value);
                                        break;
                                    }
                                case "Quantity":
                                    {
                                        Quantity = Int32.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                            
                                        break;
                                    }
                                case "DateIssued":
                                    {
                                        // The R format that WriteXML produces parses back to local
                                        // time.
                                        DateIssued = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "DateExpires":
                                    {
                                        DateExpires = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "Domain":
                                    {
                                        Domain = new Uri(URLHelper.UrlDecode(xmlReader.Value));
                                        break;
                                    }
                                case "SiteRoot":
                                    {
                                        SiteRoot = URLHelper.UrlDecode(xmlReader.Value);
                                        break;
                                    }
                                case "ProductRoot":
                                    {
                                        ProductRoot = URLHelper.UrlDecode(xmlReader.Value);
                                        break;
                                    }
                                case "APIRoot":
                                    {
                                        APIRoot = URLHelper.UrlDecode(xmlReader.Value);
                                        break;
                                    }
                                case "ProductPath":
                                    {
                                        ProductPath = URLHelper.UrlDecode(xmlReader.Value);
                                        break;
                                    }
                                case "Signature":
                                    {
                                        signature = xmlReader.Value;
                                        break;
                                    }
                                default:
                                    {
                                        break; // Ignore everything else
                                    }
                            }
                            break;
                        }
                }
            }
        }

        #endregion // ILicenseRecord Members

        #region ILicenseRecordInt Members

        /// <summary>
        /// Explicit interface member that forwards to the internal method, so callers holding
        /// ILicenseRecordInt get the same string.
        /// </summary>
        string ILicenseRecordInt.MakeValidationString()
        {
            return this.MakeValidationString();
        }


        #endregion // ILicenseRecordInt Members

        #endregion // Public Methods

        #region Internal Methods

        // Format - ID:Issuer:Licensee:Owner:ProductName:ProductCode:Type:Quantity:DateIssued:-DateExpires:Domain:SiteRoot:ProductRoot:APIRoot:ProductPath
        internal string MakeValidationString()
        {
            // Joins the raw, unencoded field values with colons; dates become whole-second UTC
            // stamps from LicenseHelper.DateStamp.
            StringBuilder builder = new StringBuilder();
            // \s matches any whitespace, so spaces anywhere in the fields vanish; together with
            // the final lowercasing, a Licensee of Example Org and one of exampleorg produce the
            // same string.
            Regex regWhiteSpace = new Regex(@"\s");

            builder.Append(_guidID);
            builder.Append(":");
            builder.Append(_strIssuer);
            builder.Append(":");
            builder.Append(_strLicensee);
            builder.Append(":");
            builder.Append(_strOwner);
            builder.Append(":");
            builder.Append(_strProductName);
            builder.Append(":");
            builder.Append(_strProductCode);
            builder.Append(":");
            // Type appears as its enum name, which is lowercased at the end.
            builder.Append(_lcType);
            builder.Append(":");
            builder.Append(_intQuantity);
            builder.Append(":");
            builder.Append(LicenseHelper.DateStamp(_dtDateIssued));

            // With no expiry, the segment and its colon are left out entirely, so records with and
            // without an expiry differ in segment count.
            if (_dtDateExpires != null)
            {
                builder.Append(":");
                builder.Append(LicenseHelper.DateStamp(_dtDateExpires.Value));
            }
            
            builder.Append(":");
            // Uses AbsoluteUri rather than the URL-encoded form written to XML, so the encoding
            // does not affect the signed text.
            builder.Append(_uriDomain.AbsoluteUri);
            builder.Append(":");
            builder.Append(_strSiteRoot);
            builder.Append(":");
            builder.Append(_strProductRoot);
            builder.Append(":");
            builder.Append(_strAPIRoot);
            builder.Append(":");
            builder.Append(_strProductPath);

            // Lowercased with the invariant culture, so the result does not depend on the
            // machine's locale.
            return regWhiteSpace.Replace(builder.ToString(), string.Empty).ToLowerInvariant();
        }

        #endregion // Internal Methods

        #region Private Methods

        #region String Cleanup

        private string CleanPath(string strIn)
        {
            if (String.IsNullOrEmpty(strIn))
                return string.Empty;

            // Trim removes only the leading and trailing runs of these characters; inner slashes
            // stay, so /a/b/ becomes a/b.
            return strIn.Trim(_acTrim);
        }

        #endregion // String Cleanup

        #region Options

        private void CheckOptions()
        {
            if (_licenseOptions == null )
            {
                // The collection is constructed with this record and assigned before any option is
                // added, so it exists even for types with no case below, which get an empty list.
                _licenseOptions = new LicenseOptionCollection(this);

                switch (_lcType)
                {
                    case LicenseType.Free:
                    {
                        // Free and evaluation options carry the expiry that was current when the
                        // cache was built.
                        LicenseHelper.AddOption_FREE(_licenseOptions, _dtDateExpires);

                        break;
                    }
                    case LicenseType.Evaluation:
                    {
                        LicenseHelper.AddOption_LITE(_licenseOptions);

                        // Evaluation grants the LITE option with no expiry plus a PRO_FULL trial
                        // that ends at the record's expiry.
                        LicenseHelper.AddOption_PROLimited(_licenseOptions, _dtDateExpires);

                        break;
                    }
                    case LicenseType.Personal:
                    case LicenseType.Professional:
                    {
                        // Personal and Professional both get PRO_FULL with no expiry argument.
                        _licenseOptions.Add("PRO_FULL", "Full Professional");

                        break;
                    }
                }
            }
        }

        #endregion // Options

        #endregion // Private Methods
    }
}
