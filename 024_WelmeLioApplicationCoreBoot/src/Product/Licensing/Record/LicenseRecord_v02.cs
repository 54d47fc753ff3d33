using System;
using System.Globalization;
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
	/// Record that represents a software license in v2 format.
	/// </summary>
	[ CLSCompliant(true) ]
	public class LicenseRecord_v02 : ILicenseRecord, ILicenseRecordInt
	{
		#region Constants

		private readonly char[] _acTrim = " \t\\/".ToCharArray();

		#endregion

		#region Instance Variables

		private readonly int _intVersion;
		private Guid _guidID;
		private string _strComputerID;
		private string _strIssuer;
		private string _strLicensee;
		private string _strOwner;
		private string _strProductName;
		private string _strProductCode;
		private int _intQuantity = 1;
		private DateTime _dtDateIssued;
		private DateTime? _dtDateExpires;
		/// <summary>
		/// Created once in the constructor and kept; Make methods clear and refill it rather than
		/// replacing it.
		/// </summary>
		private readonly LicenseOptionCollection _licenseOptions;
		private Uri _uriDomain;
		private string _strAPIRoot;
		private string _strProductPath;

		#endregion

		#region Construction

		/// <summary>
		/// Default constructor.
		/// </summary>
		public LicenseRecord_v02() : this("http://www.licensing.example", 2)
		{ }

		/// <summary>
		/// Simple constructor.
		/// </summary>
		internal LicenseRecord_v02(int intVersion) : this("http://www.licensing.example", intVersion)
		{ }

		/// <summary>
		/// Target constructor.
		/// </summary>
		/// <param name="strDomain">Domain processing is meant for.</param>
		internal LicenseRecord_v02(string strDomain, int intVersion)
		{
			// Stored version decides the element name WriteXML uses for Owner.
			_intVersion = intVersion;
			_strComputerID = string.Empty;
			_strIssuer = "Example Licensing Co.";
			_uriDomain = new Uri(strDomain);
			_strProductPath = "Products";
			// Site and product roots are not part of this format, and the default API root differs
			// from v1.
			_strAPIRoot = "API/Product";
			_licenseOptions = new LicenseOptionCollection(this);
		}

		private LicenseRecord_v02(LicenseRecord_v02 lrCopy)
		{
			_intVersion = lrCopy._intVersion;
			_guidID = lrCopy.ID;
			_strComputerID = lrCopy._strComputerID;
			_strIssuer = lrCopy.Issuer;
			_strLicensee = lrCopy.Licensee;
			_strOwner = lrCopy.Owner;
			_strProductName = lrCopy.ProductName;
			_strProductCode = lrCopy.ProductCode;
			_intQuantity = lrCopy.Quantity;
			_dtDateIssued = lrCopy.DateIssued;
			_dtDateExpires = lrCopy.DateExpires;
			_uriDomain = lrCopy.Domain;
			_strAPIRoot = lrCopy.APIRoot;
			_strProductPath = lrCopy.ProductPath;
			// The options are copied into a new collection owned by the clone, so changing one
			// record's options does not affect the other.
			_licenseOptions = new LicenseOptionCollection(this, lrCopy.LicenseOptions);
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
				return _strComputerID;
			}
			set
			{
				_strComputerID = XmlSerialization.CleanXmlString(value);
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
			return new LicenseRecord_v02(this);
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
			_strLicensee = "Evaluator";
			_strOwner = "support@licensing.example";
			_dtDateIssued = DateTime.Parse("01 Jan 2014 00:00:00 GMT");
			_dtDateExpires = null;
			// Options are always cleared before they are refilled, so each Make method leaves only
			// the options for that license type.
			_licenseOptions.Clear();
			LicenseHelper.AddOption_LITE(_licenseOptions);
		}

		/// <summary>
		/// Applies settings appropriate for a free license.
		/// </summary>
		public void MakeFree(int? intDays)
		{
			_guidID = Guid.Empty;
			_strLicensee = "Anonymous";
			_strOwner = "support@licensing.example";
			_dtDateIssued = DateTime.Now;

			if (!intDays.HasValue)
				_dtDateExpires = null;
			else
				_dtDateExpires = _dtDateIssued + TimeSpan.FromDays(intDays.Value);

			_licenseOptions.Clear();
			LicenseHelper.AddOption_FREE(_licenseOptions, _dtDateExpires);
		}

		/// <summary>
		/// Applies settings appropriate for an evaluation license.
		/// </summary>
		public void MakeEvaluation(string strComputerID, int intDays)
		{
			if (_guidID == Guid.Empty)
				_guidID = Guid.NewGuid();

			_strComputerID = strComputerID;
			_strLicensee = "Evaluator";
			// Owner address differs from the one set by MakeShipping and MakeFree.
			_strOwner = "support@licensing-eu.example";
			_dtDateIssued = DateTime.Now;
			_dtDateExpires = _dtDateIssued + TimeSpan.FromDays(intDays);
			_licenseOptions.Clear();
			// Limited professional option expires at the same moment as the license, e.g. 14 days
			// after issue.
			LicenseHelper.AddOption_PROLimited(_licenseOptions, _dtDateIssued + TimeSpan.FromDays(intDays));
		}

		/// <summary>
		/// Writes the license to XML.
		/// </summary>
		/// <param name="xmlWriter">Writer to write license to.</param>
		public void WriteXML(XmlWriter xmlWriter)
		{
			LicenseHelper.WriteEntry(xmlWriter, "ID", ID.ToString());
			LicenseHelper.WriteEntry(xmlWriter, "ComputerID", ComputerID);
			LicenseHelper.WriteEntry(xmlWriter, "Issuer", Issuer);
			LicenseHelper.WriteEntry(xmlWriter, "Licensee", Licensee);
			// Version 1 records get "Email" and later ones "Owner"; ReadXML accepts both.
			LicenseHelper.WriteEntry(xmlWriter, _intVersion > 1 ? "Owner" : "Email", Owner);
			LicenseHelper.WriteEntry(xmlWriter, "ProductName", ProductName);
			LicenseHelper.WriteEntry(xmlWriter, "ProductCode", ProductCode);
			LicenseHelper.WriteEntry(xmlWriter, "Quantity", Quantity.ToString(CultureInfo.InvariantCulture));
			LicenseHelper.WriteEntry(xmlWriter, "DateIssued", DateIssued.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));
			LicenseHelper.WriteEntry(xmlWriter, "DateExpires", DateExpires.HasValue ? DateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture) : string.Empty);
			// Options go between the dates and Domain, and the validation string uses the same
			// order.
			_licenseOptions.WriteXML(xmlWriter);
			LicenseHelper.WriteEntry(xmlWriter, "Domain", URLHelper.UrlEncode(Domain.AbsoluteUri));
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

			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						// Self-closing elements are skipped without becoming the category, so no
						// later text is taken as their value.
						if (!xmlReader.IsEmptyElement)
						{
							strCategory = xmlReader.Name;

							// Options are parsed by the collection itself from the current reader
							// position, before the loop continues.
							if (strCategory == "Options")
								_licenseOptions.ReadXML(xmlReader);
						}

						break;

					case XmlNodeType.EndElement:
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

							case "ComputerID":
								ComputerID = xmlReader.Value;
								break;

							case "Issuer":
								Issuer = xmlReader.Value;
								break;

							case "Licensee":
								Licensee = xmlReader.Value;
								break;

							case "Owner":
							case "Email":
								Owner = xmlReader.Value;
								break;

							case "ProductName":
								ProductName = xmlReader.Value;
								break;

							case "ProductCode":
								ProductCode = xmlReader.Value;
								break;

							case "Quantity":
								Quantity = int.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
								break;

							case "DateIssued":
								DateIssued = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
								break;

							case "DateExpires":
								DateExpires = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
								break;

							case "Domain":
								Domain = new Uri(URLHelper.UrlDecode(xmlReader.Value));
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

		internal string MakeValidationString()
		{
			StringBuilder stbText = new StringBuilder();
			Regex rgxStrip = new Regex(@"\s");

			//Build
			stbText.Append(_guidID);
			stbText.Append(":");
			stbText.Append(_strComputerID);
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
			stbText.Append(_intQuantity);
			stbText.Append(":");
			stbText.Append(_dtDateIssued.DateStamp());
			stbText.Append(":");

			if (_dtDateExpires.HasValue)
			{
				stbText.Append(_dtDateExpires.Value.DateStamp());
				stbText.Append(":");
			}

			// Options join the validation string after the dates and before the domain, so any
			// change to the options invalidates the signature.
			_licenseOptions.AddValidationString(stbText);
			stbText.Append(_uriDomain.AbsoluteUri);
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
			if (string.IsNullOrEmpty(strIn))
				return string.Empty;

			return strIn.Trim(_acTrim);
		}

		#endregion
	}
}
