using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface;
using WelmeLio.Core.Text.Format.XML;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Record
{
	/// <summary>
	/// Record that represents a software license in v1 format.
	/// </summary>
	[ CLSCompliant(true) ]
	public class LicenseRecord_v01 : ILicenseRecord, ILicenseRecordInt
	{
		#region Constants

		/// <summary>
		/// Characters stripped from both ends of path values, so "/Products/" and "\Products" both
		/// become "Products".
		/// </summary>
		private readonly char[] _acTrim = " \t\\/".ToCharArray();

		#endregion

		#region Instance Variables

		/// <summary>
		/// Never assigned outside the copy constructor, so a record built by either public or
		/// internal constructor reports version 0.
		/// </summary>
		private readonly int _intVersion;
		private Guid _guidID;
		private string _strIssuer;
		private string _strLicensee;
		private string _strOwner;
		private string _strProductName;
		private string _strProductCode;
		private LicenseType _lcType;
		private int _intQuantity = 1;
		private DateTime _dtDateIssued;
		private DateTime? _dtDateExpires;
		/// <summary>
		/// Built lazily by CheckOptions and dropped whenever Type changes, so the options always
		/// match the current license type.
		/// </summary>
		private LicenseOptionCollection _licenseOptions;
		private Uri _uriDomain;
		private string _strSiteRoot;
		private string _strProductRoot;
		private string _strAPIRoot;
		private string _strProductPath;

		#endregion

		#region Construction

		/// <summary>
		/// Default constructor.
		/// </summary>
		public LicenseRecord_v01() : this("http://www.licensing.example")
		{ }

		/// <summary>
		/// Target constructor.
		/// </summary>
		/// <param name="strDomain">Domain processing is meant for.</param>
		internal LicenseRecord_v01(string strDomain)
		{
			_strIssuer = "Example Licensing Co.";
			_uriDomain = new Uri(strDomain);
			_strSiteRoot = string.Empty;
			_strProductRoot = string.Empty;
			_strProductPath = "Products";
			_strAPIRoot = "AppDirect/Product";
		}

		/// <summary>
		/// Copies fields through the public getters, but not the options; the clone rebuilds them
		/// from its own Type on first access.
		/// </summary>
		private LicenseRecord_v01(LicenseRecord_v01 lrCopy)
		{
			_intVersion = lrCopy._intVersion;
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

		#endregion

		#region Properties [Interface: ILicenseRecord]

		/// <summary>
		/// Gets the license version number.
		/// </summary>
		public int Version
		{
			get
			{
				return _intVersion;
			}
		}

		/// <summary>
		/// Gets/sets a unique identifier for the license.
		/// </summary>
		public Guid ID
		{
			get
			{
				return _guidID;
			}
			set
			{
				_guidID = value;
			}
		}

		/// <summary>
		/// Gets/sets the ID of the computer license is targeted for.
		/// </summary>
		public string ComputerID
		{
			get
			{
				return string.Empty;
			}
			set
			{
				//No action
			}
		}

		/// <summary>
		/// Gets the license issuer.
		/// </summary>
		public string Issuer
		{
			get
			{
				return _strIssuer;
			}
			internal set
			{
				_strIssuer = XmlSerialization.CleanXmlString(value);
			}
		}

		/// <summary>
		/// Gets/sets the license licensee (person/company).
		/// </summary>
		public string Licensee
		{
			get
			{
				return _strLicensee;
			}
			set
			{
				_strLicensee = XmlSerialization.CleanXmlString(value);
			}
		}

		/// <summary>
		/// Gets/sets the license owner/contact (email address).
		/// </summary>
		public string Owner
		{
			get
			{
				return _strOwner;
			}
			set
			{
				_strOwner = XmlSerialization.CleanXmlString(value);
			}
		}

		/// <summary>
		/// Gets/sets the license product (description).
		/// </summary>
		public string ProductName
		{
			get
			{
				return _strProductName;
			}
			set
			{
				_strProductName = XmlSerialization.CleanXmlString(value);
			}
		}

		/// <summary>
		/// Gets/sets the license product code.
		/// </summary>
		public string ProductCode
		{
			get
			{
				return _strProductCode;
			}
			set
			{
				_strProductCode = XmlSerialization.CleanXmlString(value);
			}
		}

		/// <summary>
		/// Gets/sets the type of license (Evaluation, etc.).
		/// </summary>
		public LicenseType Type
		{
			get
			{
				return _lcType;
			}
			set
			{
				if (_lcType != value)
				{
					_lcType = value;
					// Clearing the cache makes the next LicenseOptions read rebuild the option set
					// for the new type.
					_licenseOptions = null;
				}
			}
		}

		/// <summary>
		/// Gets/sets the license quantity (org licenses).
		/// </summary>
		public int Quantity
		{
			get
			{
				return _intQuantity;
			}
			set
			{
				_intQuantity = value;
			}
		}

		/// <summary>
		/// Gets/sets the license creation date.
		/// </summary>
		public DateTime DateIssued
		{
			get
			{
				return _dtDateIssued;
			}
			set
			{
				_dtDateIssued = value;
			}
		}

		/// <summary>
		/// Gets/sets the last date the license is valid (inclusive).
		/// </summary>
		public DateTime? DateExpires
		{
			get
			{
				return _dtDateExpires;
			}
			set
			{
				_dtDateExpires = value;
			}
		}

		/// <summary>
		/// Gets a list of options associated with the license. This list is used to determine features available.
		/// </summary>
		public ILicenseOptionCollection LicenseOptions
		{
			get
			{
				// The collection is created on first read, so reading options never returns null.
				CheckOptions();
				return _licenseOptions;
			}
		}

		/// <summary>
		/// Gets/sets the domain associated with the license. The license is only valid against this domain.
		/// </summary>
		public Uri Domain
		{
			get
			{
				return _uriDomain;
			}
			internal set
			{
				_uriDomain = value;
			}
		}

		/// <summary>
		/// Gets/sets the root path (no leading or trailing slashes) of the site. This may be empty.
		/// </summary>
		public string SiteRoot
		{
			get
			{
				return _strSiteRoot;
			}
			internal set
			{
				_strSiteRoot = CleanPath(value);
			}
		}

		/// <summary>
		/// Gets/sets the root path (no leading or trailing slashes) of the product. This may be empty.
		/// </summary>
		public string ProductRoot
		{
			get
			{
				return _strProductRoot;
			}
			set
			{
				_strProductRoot = CleanPath(value);
			}
		}

		/// <summary>
		/// Gets/sets the root path (no leading or trailing slashes) of the API server. This may be empty.
		/// </summary>
		public string APIRoot
		{
			get
			{
				return _strAPIRoot;
			}
			internal set
			{
				_strAPIRoot = CleanPath(value);
			}
		}

		/// <summary>
		/// Gets/sets the name of the path that contains product specific information (icons, etc.). This is never empty
		/// and is used regardless of whether the product/API roots are used.
		/// </summary>
		public string ProductPath
		{
			get
			{
				return _strProductPath;
			}
			set
			{
				_strProductPath = CleanPath(value);
			}
		}

		#endregion

		#region Methods [Interface: ILicenseRecord]

		/// <summary>
		/// Clones this object.
		/// </summary>
		/// <returns>Duplicate object.</returns>
		public object Clone()
		{
			return new LicenseRecord_v01(this);
		}

		/// <summary>
		/// Provides self-validation.
		/// </summary>
		/// <returns></returns>
		public bool Validate()
		{
			return true;
		}

		/// <summary>
		/// Applies settings appropriate for a shipping license.
		/// </summary>
		public void MakeShipping()
		{
			_guidID = Guid.Empty;
			_lcType = LicenseType.Evaluation;
			_strLicensee = "Evaluator";
			_strOwner = "support@licensing.example";
			// A fixed issue date keeps the shipping record identical on every build, so its
			// validation string stays stable. Writes fields directly, so the options cache is not
			// reset here even though the type changes.
			_dtDateIssued = DateTime.Parse("01 Jan 2012 00:00:00 GMT");
			_dtDateExpires = null;
		}

		/// <summary>
		/// Applies settings appropriate for a free license.
		/// </summary>
		public void MakeFree(int? intDays)
		{
			_guidID = Guid.Empty;
			// Set through the field, so options already built for a previous type stay cached
			// until Type is assigned through the property.
			_lcType = LicenseType.Free;
			_strLicensee = "Anonymous";
			_strOwner = "support@licensing.example";
			_dtDateIssued = DateTime.Now;

			// A null day count means the free license never expires.
			if (!intDays.HasValue)
			{
				_dtDateExpires = null;
				return;
			}

			// Expiry is issue time plus whole days, e.g. issued 10 Mar 14:30 with 30 days gives 9
			// Apr 14:30, time of day included.
			_dtDateExpires = _dtDateIssued + TimeSpan.FromDays(intDays.Value);
		}

		/// <summary>
		/// Applies settings appropriate for an evaluation license.
		/// </summary>
		public void MakeEvaluation(string strMachineID, int intDays)
		{
			// An existing ID is kept, so calling this again on the same record keeps its identity.
			if (_guidID == Guid.Empty)
				_guidID = Guid.NewGuid();

			_lcType = LicenseType.Evaluation;
			_strLicensee = "Evaluator";
			_strOwner = "support@licensing.example";
			_dtDateIssued = DateTime.Now;
			_dtDateExpires = _dtDateIssued + TimeSpan.FromDays(intDays);
		}

		/// <summary>
		/// Writes the license to XML.
		/// </summary>
		/// <param name="xmlWriter">Writer to write license to.</param>
		public void WriteXML(XmlWriter xmlWriter)
		{
			LicenseHelper.WriteEntry(xmlWriter, "ID", ID.ToString());
			LicenseHelper.WriteEntry(xmlWriter, "Issuer", Issuer);
			LicenseHelper.WriteEntry(xmlWriter, "Licensee", Licensee);
			LicenseHelper.WriteEntry(xmlWriter, "Owner", Owner);
			LicenseHelper.WriteEntry(xmlWriter, "ProductName", ProductName);
			LicenseHelper.WriteEntry(xmlWriter, "ProductCode", ProductCode);
			LicenseHelper.WriteEntry(xmlWriter, "Type", Type.ToString());
			LicenseHelper.WriteEntry(xmlWriter, "Quantity", Quantity.ToString(CultureInfo.InvariantCulture));
			// RFC 1123 form in UTC with invariant culture, e.g. "Sun, 01 Jan 2012 00:00:00 GMT",
			// so the text reads back the same under any locale.
			LicenseHelper.WriteEntry(xmlWriter, "DateIssued", DateIssued.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));
			// No expiry is written as an empty element, which the reader sees as no text and
			// leaves DateExpires unchanged.
			LicenseHelper.WriteEntry(xmlWriter, "DateExpires", DateExpires.HasValue ? DateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture) : string.Empty);
			// Paths and domain are URL-encoded so slashes and reserved characters survive as plain
			// element text; ReadXML decodes them.
			LicenseHelper.WriteEntry(xmlWriter, "Domain", URLHelper.UrlEncode(Domain.AbsoluteUri));
			LicenseHelper.WriteEntry(xmlWriter, "SiteRoot", URLHelper.UrlEncode(SiteRoot));
			LicenseHelper.WriteEntry(xmlWriter, "ProductRoot", URLHelper.UrlEncode(ProductRoot));
			LicenseHelper.WriteEntry(xmlWriter, "APIRoot", URLHelper.UrlEncode(APIRoot));
			LicenseHelper.WriteEntry(xmlWriter, "ProductPath", URLHelper.UrlEncode(ProductPath));
		}

		/// <summary>
		/// Reads the license from XML.
		/// </summary>
		/// <param name="xmlReader">Reader to read license from.</param>
		/// <param name="signature">Embedded signature.</param>
		public void ReadXML(XmlReader xmlReader, out string signature)
		{
			string strCategory = string.Empty;
			signature = string.Empty;

			// Reads until the closing License element; the value of each text node goes to the
			// field named by the element last opened.
			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						strCategory = xmlReader.Name;
						break;

					case XmlNodeType.EndElement:
						// Clearing the category keeps text after a closing tag from being taken as
						// the previous field's value.
						strCategory = string.Empty;

						if (xmlReader.Name == "License")
							return;

						break;

					case XmlNodeType.Text:
						switch (strCategory)
						{
							case "ID":
								ID = new Guid(xmlReader.Value);
								break;

							case "Issuer":
								Issuer = xmlReader.Value;
								break;

							case "Licensee":
								Licensee = xmlReader.Value;
								break;

							case "Owner":
							// "Email" is accepted as an older name for the Owner element.
							case "Email":
								Owner = xmlReader.Value;
								break;

							case "ProductName":
								ProductName = xmlReader.Value;
								break;

							case "ProductCode":
								ProductCode = xmlReader.Value;
								break;

							case "Type":
								// Parsing is case-sensitive and throws on an unknown type name, so
								// a bad Type value aborts the whole read.
								Type = (LicenseType)Enum.Parse(typeof(LicenseType), xmlReader.Value);
								break;

							case "Quantity":
								Quantity = int.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
								break;

							case "DateIssued":
								// The stored RFC 1123 text carries "GMT", so parsing gives local
								// time that matches the value before it was written.
								DateIssued = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
								break;

							case "DateExpires":
								DateExpires = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
								break;

							case "Domain":
								Domain = new Uri(URLHelper.UrlDecode(xmlReader.Value));
								break;

							case "SiteRoot":
								SiteRoot = URLHelper.UrlDecode(xmlReader.Value);
								break;

							case "ProductRoot":
								ProductRoot = URLHelper.UrlDecode(xmlReader.Value);
								break;

							case "APIRoot":
								APIRoot = URLHelper.UrlDecode(xmlReader.Value);
								break;

							case "ProductPath":
								ProductPath = URLHelper.UrlDecode(xmlReader.Value);
								break;

							case "Signature":
								signature = xmlReader.Value;
								break;
						}

						break;
				}
			}
		}

		#endregion

		#region Methods [Interface: ILicenseRecordInt]

		string ILicenseRecordInt.MakeValidationString()
		{
			return MakeValidationString();
		}

		/// <summary>
		/// Builds the text the signature is checked against. Field order, the ":" separators and
		/// the formats must not change, or existing signatures stop matching.
		/// </summary>
		internal string MakeValidationString()
		{
			StringBuilder stbText = new StringBuilder();
			Regex rgxStrip = new Regex(@"\s");

			//Build
			stbText.Append(_guidID);
			stbText.Append(":");
			stbText.Append(_strIssuer);
			stbText.Append(":");
			stbText.Append(_strLicensee);
			stbText.Append(":");
			stbText.Append(_strOwner);
			stbText.Append(":");
			stbText.Append(_strProductName);
			stbText.Append(":");
			stbText.Append(_strProductCode);
			stbText.Append(":");
			stbText.Append(_lcType);
			stbText.Append(":");
			stbText.Append(_intQuantity);
			stbText.Append(":");
			stbText.Append(_dtDateIssued.DateStamp());
			stbText.Append(":");

			// Expiry and its separator appear only when set, so a non-expiring license has one
			// field fewer instead of an empty one.
			if (_dtDateExpires.HasValue)
			{
				stbText.Append(_dtDateExpires.Value.DateStamp());
				stbText.Append(":");
			}

			stbText.Append(_uriDomain.AbsoluteUri);
			stbText.Append(":");
			stbText.Append(_strSiteRoot);
			stbText.Append(":");
			stbText.Append(_strProductRoot);
			stbText.Append(":");
			stbText.Append(_strAPIRoot);
			stbText.Append(":");
			stbText.Append(_strProductPath);

			//Clean
			return rgxStrip.Replace(stbText.ToString(), string.Empty).ToLowerInvariant();
		}

		#endregion

		#region Utility

		private string CleanPath(string strIn)
		{
			// Null and empty both become an empty string, so the path properties never hold null.
			if (string.IsNullOrEmpty(strIn))
				return string.Empty;

			return strIn.Trim(_acTrim);
		}

		private void CheckOptions()
		{
			//Already processed
			if (_licenseOptions != null)
				return;

			_licenseOptions = new LicenseOptionCollection(this);

			//Add extra options
			switch (_lcType)
			{
				case LicenseType.Free:
					LicenseHelper.AddOption_FREE(_licenseOptions, _dtDateExpires);
					break;

				case LicenseType.Evaluation:
					LicenseHelper.AddOption_LITE(_licenseOptions);
					LicenseHelper.AddOption_PROLimited(_licenseOptions, _dtDateExpires);
					break;

				case LicenseType.Personal:
				case LicenseType.Professional:
					_licenseOptions.Add("PRO_FULL", "Full Professional");
					break;
			}
		}

		#endregion
	}
}
