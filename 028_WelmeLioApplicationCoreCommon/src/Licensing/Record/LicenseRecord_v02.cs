using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using WelmeLio.Core.WEB.Common;

using WelmeLio.ApplicationCore.Common.Licensing.Interface;
using WelmeLio.ApplicationCore.Common.Licensing.Helper;

namespace WelmeLio.ApplicationCore.Common.Licensing.Record
{
	/// <summary>This class implements the standard license record API protocol version 0.2.  This API protocol is largely same as 0.1, with some exceptions.
	///
	/// A license record is usually identified by a unique <see cref="LicenseRecord_v02.ID">ID</see> number.  This identifier is unique within the software license 
	/// management system and is part of the information stored within the license file and validated. </summary>
	public class LicenseRecord_v02 : ILicenseRecord, ICloneable, ILicenseRecordInt
	{
		/// <summary>
		/// The version decides which name the owner element is written under in WriteXML.
		/// </summary>
		private readonly int _intVersion;

		private Guid _guidID;
		private string _strComputerID;
		private string _strIssuer;
		private string _strLicensee;
		private string _strOwner;
		private string _strProductName;
		private string _strProductCode;
		private DateTime _dtDateIssued;
		private DateTime? _dtDateExpires;
		private readonly LicenseOptionCollection _licenseOptions;

		private Uri _uriDomain;
		private string _strAPIRoot;
		private string _strProductPath;

		/// <summary>Creates an empty license record</summary>
		public LicenseRecord_v02() : this("http://www.bluefield.example", 2) { }
		internal LicenseRecord_v02(int intVersion) : this("http://www.bluefield.example", intVersion) { }

		/// <summary>
		/// A new record starts with a quantity of 1 until a value is set or read from XML.
		/// </summary>
		private int _intQuantity=1;
		/// <summary>
		/// These are the characters trimmed from both ends of a path by CleanPath.
		/// </summary>
		private readonly char[] _acTrim=(" \t\\/").ToCharArray();
		internal LicenseRecord_v02(string strDomain, int intVersion)
		{
			this._intVersion=intVersion;

			this._strComputerID=string.Empty;
			this._strIssuer="Bluefield Works";

			// The domain must be an absolute URI; a relative or malformed string makes this
			// constructor throw.
			this._uriDomain=new Uri(strDomain);
			this._strProductPath="Products";
			this._strAPIRoot="API/Product";

			// The collection is created with this record passed to it, so every record has its own
			// set of options.
			this._licenseOptions=new LicenseOptionCollection(this);
		}



		private LicenseRecord_v02(LicenseRecord_v02 lrCopy)
		{
			this._intVersion=lrCopy._intVersion;

			this._guidID=lrCopy.ID;
			this._strComputerID=lrCopy._strComputerID;
			
			this._strIssuer=lrCopy.Issuer;
			this._strLicensee=lrCopy.Licensee;
			this._strOwner=lrCopy.Owner;
			
			this._strProductName=lrCopy.ProductName;
			this._strProductCode=lrCopy.ProductCode;
			this._intQuantity=lrCopy.Quantity;

			this._dtDateIssued=lrCopy.DateIssued;
			this._dtDateExpires=lrCopy.DateExpires;

			// The Uri is shared with the original rather than copied.
			this._uriDomain=lrCopy.Domain;
			this._strAPIRoot=lrCopy.APIRoot;
			this._strProductPath=lrCopy.ProductPath;

			// The options get a collection that belongs to the copy, so changing the options of
			// the clone leaves the original record unchanged.
			this._licenseOptions=new LicenseOptionCollection(this, lrCopy.LicenseOptions);
		}

		/// <summary>Returns the license record version of this record</summary>
		public int Version { get { return this._intVersion; } }

		/// <summary>Unique identifier for the license record</summary>
		public Guid ID { get { return this._guidID; } set { this._guidID=value; } }

		/// <summary>If the license is a single license, that is keyed to a specific device or computer, the computer ID should be set
		/// here to bind this license to a specific device.  If this field is empty, or has any value of "anonymous", the license record
		/// will be treated as keyed to anonymous logins</summary>
		public string ComputerID
		{
			get { return this._strComputerID; }
			// Every string setter passes its value through CleanXmlString, so both setting a value
			// and reading one from XML store the cleaned form.
			set { this._strComputerID=XmlSerialization.CleanXmlString(value); }
		}

		/// <summary>the issuer of the license</summary>
		public string Issuer
		{
			get { return this._strIssuer; }
			internal set { this._strIssuer=XmlSerialization.CleanXmlString(value); }
		}

		/// <summary>the licensee which owns this license</summary>
		public string Licensee
		{
			get { return this._strLicensee; }
			set { this._strLicensee=XmlSerialization.CleanXmlString(value); }
		}

		/// <summary>the owner of this license record</summary>
		public string Owner
		{
			get { return this._strOwner; }
			set { this._strOwner=XmlSerialization.CleanXmlString(value); }
		}

		/// <summary>the name o fthe product to which this license record applies</summary>
		public string ProductName
		{
			get { return this._strProductName; }
			set { this._strProductName=XmlSerialization.CleanXmlString(value); }
		}

		/// <summary>the product code to which this license record applies</summary>
		public string ProductCode
		{
			get { return this._strProductCode; }
			set { this._strProductCode=XmlSerialization.CleanXmlString(value); }
		}

		/// <summary>Quantity of licenses authorized under a volume license</summary>
		public int Quantity
		{
			get { return this._intQuantity; }
			set { this._intQuantity=value; }
		}

		/// <summary>the date this license record was issued</summary>
		public DateTime DateIssued
		{
			get { return this._dtDateIssued; }
			set { this._dtDateIssued=value; }
		}

		/// <summary>the date this license record expires.
		/// 
		/// If null, the license has no expiration date</summary>
		public DateTime? DateExpires
		{
			get { return this._dtDateExpires; }
			set { this._dtDateExpires=value; }
		}

		/// <summary>A collection of license options which can apply to the license record</summary>
		public ILicenseOptionCollection LicenseOptions { get { return this._licenseOptions; } }

		/// <summary>The domain that is accessing your store via the API.  This is related to the "Domain" within the license
		/// API, but since the API routes via the string that initiated the transaction, this can incorporate the protocol or context
		/// root.
		/// 
		/// This URL must NOT include the API root portion.  The API protocol assumes your store front is located at the root
		/// of the domain.  (if you want to put it elsewhere, you can set the API root property)</summary>
		public Uri Domain
		{
			get { return this._uriDomain; }
			internal set { this._uriDomain=value; }
		}

		/// <summary>the path on your domain where the API software is located.  Your API should be located at the webroot.</summary>
		public string APIRoot
		{
			get { return this._strAPIRoot; }
			internal set { this._strAPIRoot=CleanPath(value); }
		}

		/// <summary>the relative path within your store that this product is </summary>
		public string ProductPath
		{
			get { return this._strProductPath; }
			set { this._strProductPath=CleanPath(value); }
		}


		/// <summary>Creates a clone of this license object</summary>
		public object Clone() { return new LicenseRecord_v02(this); }

		/// <summary>Validates the license for all duplicates upon the license server.  This routine should 
		/// assume that the license record has already been validated in order to test (Validate())
		/// 
		/// You can implement this if you have a license server component that can detect and block
		/// duplicate licenses from being issued.</summary>
		public bool Validate() { return true; }

		/// <summary>Modifies the license object values to make this a trial record for shipping the software.
		///
		/// Make the nessessary changes to convert your license to a shipping evaluationvariant.</summary>
		public void MakeShipping()
		{
			// The ID is reset to empty so that the record matches no issued licence ID.
			this._guidID=Guid.Empty;
			this._strLicensee="Evaluator";
			this._strOwner="support@bluefield.example";
			// The issue date is fixed, so every shipping record produces the same validation
			// string.
			this._dtDateIssued=DateTime.Parse("01 Jan 2014 00:00:00 GMT");
			this._dtDateExpires=null;

			// The options are cleared first, so the record afterwards carries only the options
			// added on the next line.
			this._licenseOptions.Clear();
			LicenseHelper.AddOption_LITE(this._licenseOptions);
		}

		/// <summary>Creates an anonymous free limited-term license.
		///
		/// If intDays is defined as null, then the license is perpetual.</summary>
		/// <param name="intDays">The length of time the product is free.  If null, the product is free forever.</param>
		public void MakeFree(int? intDays)
		{
			this._guidID=Guid.Empty;
			this._strLicensee="Anonymous";
			this._strOwner="support@bluefield.example";
			this._dtDateIssued=DateTime.Now;
			// With no day count the free licence is perpetual. Otherwise it ends that many days
			// after issue; for example, an issue time of 1 Mar 10:00 with 30 days expires on 31
			// Mar 10:00.
			this._dtDateExpires=intDays==null ? null : (DateTime?)(this._dtDateIssued+TimeSpan.FromDays(intDays.Value));

			this._licenseOptions.Clear();
			LicenseHelper.AddOption_FREE(this._licenseOptions, this._dtDateExpires);
		}


		/// <summary>Create an evaluation license</summary>
		public void MakeEvaluation(string strComputerID, int intDays)
		{
			// An existing ID is kept, so converting a record into an evaluation does not replace
			// its identity. A new ID is generated only for a record whose ID is empty.
			if(this._guidID==Guid.Empty) { this._guidID=Guid.NewGuid(); }
			
			this._strComputerID=strComputerID;

			this._strLicensee="Evaluator";
			this._strOwner="support@bluefield.example";
			this._dtDateIssued=DateTime.Now;
			this._dtDateExpires=this._dtDateIssued+TimeSpan.FromDays(intDays);

			this._licenseOptions.Clear();
			// The option receives the same end time as DateExpires. It is calculated again from
			// the same issue time, so the two values are equal.
			LicenseHelper.AddOption_PROLimited(this._licenseOptions, this._dtDateIssued+TimeSpan.FromDays(intDays));
		}

		/// <summary>Writes the license record to an Xml Writer</summary>
		/// <param name="xmlWriter">Xml Writer instance</param>
		public void WriteXML(XmlWriter xmlWriter)
		{
			LicenseHelper.WriteEntry(xmlWriter, "ID", this.ID.ToString());
			LicenseHelper.WriteEntry(xmlWriter, "ComputerID", this.ComputerID);
			LicenseHelper.WriteEntry(xmlWriter, "Issuer", this.Issuer);
			LicenseHelper.WriteEntry(xmlWriter, "Licensee", this.Licensee);
			// The element name depends on the record version. Versions 2 and above write "Owner",
			// and lower versions write "Email".
			LicenseHelper.WriteEntry(xmlWriter, this._intVersion > 1 ? "Owner" : "Email", this.Owner);

			LicenseHelper.WriteEntry(xmlWriter, "ProductName", this.ProductName);
			LicenseHelper.WriteEntry(xmlWriter, "ProductCode", this.ProductCode);
			LicenseHelper.WriteEntry(xmlWriter, "Quantity", this.Quantity.ToString(CultureInfo.InvariantCulture));

			// Dates are written in UTC using the invariant "R" format, so the value can be parsed
			// back regardless of the machine's culture.
			LicenseHelper.WriteEntry(xmlWriter, "DateIssued", this.DateIssued.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));
			// A missing expiry is written as an empty string, which is how a record with no
			// expiration is represented.
			LicenseHelper.WriteEntry(xmlWriter, "DateExpires", this.DateExpires==null ? string.Empty : this.DateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));

			this._licenseOptions.WriteXML(xmlWriter);

			// The URL parts are URL-encoded here and decoded in ReadXML, so characters that have
			// special meaning in a URL are preserved exactly.
			LicenseHelper.WriteEntry(xmlWriter, "Domain", URLHelper.UrlEncode(this.Domain.AbsoluteUri));
			LicenseHelper.WriteEntry(xmlWriter, "APIRoot", URLHelper.UrlEncode(this.APIRoot));
			LicenseHelper.WriteEntry(xmlWriter, "ProductPath", URLHelper.UrlEncode(this.ProductPath));
		}

		/// <summary>Reads the license record from the Xml Reader</summary>
		/// <param name="xmlReader">Xml Reader</param>
		/// <param name="signature">Connects to the signature stored in the signature property</param>
		public void ReadXML(XmlReader xmlReader, out string signature)
		{
			string strCurName=string.Empty;
			signature=string.Empty;

			// The reader is consumed until the closing "License" element. If that element never
			// appears, reading continues to the end of the input. Text is assigned to whichever
			// element was most recently opened and was not empty.
			while(xmlReader.Read())
			{
				switch(xmlReader.NodeType)
				{
				case XmlNodeType.Element:
					// An empty element has no text and no end-element node. Setting the current
					// name from it would leave the name pointing at that element while the text of
					// the next node was read.
					if(xmlReader.IsEmptyElement==false)
					{
						strCurName=xmlReader.Name;

						switch(strCurName)
						{
						case "Options":
							// The option collection reads its own subtree from this point. Control
							// then returns here for the remaining elements.
							this._licenseOptions.ReadXML(xmlReader);
							break;
						}
					}
					break;
				case XmlNodeType.EndElement:
					// The name is cleared on every close, so text that sits between elements is
					// not attributed to a field.
					strCurName=string.Empty;
					switch(xmlReader.Name)
					{
					case "License":
						return;
					}
					break;
				case XmlNodeType.Text:
					switch(strCurName)
					{
					case "ID":
						this.ID=new Guid(xmlReader.Value);
						break;
					case "ComputerID":
						this.ComputerID=xmlReader.Value;
						break;
					case "Issuer":
						this.Issuer=xmlReader.Value;
						break;
					case "Licensee":
						this.Licensee=xmlReader.Value;
						break;
					// Records whose version is 1 or lower write the owner as "Email". Both names
					// are accepted here, so either form of record can be read.
					case "Email":	//depreciated, but same as owner
					case "Owner":
						this.Owner=xmlReader.Value;
						break;
					case "ProductName":
						this.ProductName=xmlReader.Value;
						break;
					case "ProductCode":
						this.ProductCode=xmlReader.Value;
						break;
					case "Quantity":
						// The parsing here is strict. A malformed ID, quantity or date throws, and
						// the record is left partly filled.
						this.Quantity=int.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
						break;
					case "DateIssued":
						this.DateIssued=DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
						break;
					case "DateExpires":
						// An expiry written as an empty element is skipped above, so DateExpires
						// keeps its previous value and is not set to null.
						this.DateExpires=DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
						break;
					case "Domain":
						this.Domain=new Uri(URLHelper.UrlDecode(xmlReader.Value));
						break;
					case "APIRoot":
						this.APIRoot=URLHelper.UrlDecode(xmlReader.Value);
						break;
					case "ProductPath":
						this.ProductPath=URLHelper.UrlDecode(xmlReader.Value);
						break;
					case "Signature":
						signature=xmlReader.Value;
						break;
					}
					break;
				}
			}

			return;
		}



		string ILicenseRecordInt.MakeValidationString() { return this.MakeValidationString(); }
		/// <summary>
		/// This builds the normalised text that a signature is checked against. It reads the fields
		/// directly, so the values it sees are the ones already cleaned by the setters or ReadXML.
		/// </summary>
		internal string MakeValidationString()
		{
			StringBuilder sb=new StringBuilder();
			Regex rx=new Regex(@"\s");

			sb.Append(this._guidID);
			sb.Append(":");
			sb.Append(this._strComputerID);
			sb.Append(":");
			sb.Append(this._strIssuer);
			sb.Append(":");
			sb.Append(this._strLicensee);
			sb.Append(":");
			sb.Append(this._strOwner);
			sb.Append(":");
			sb.Append(this._strProductName);
			sb.Append(":");
			sb.Append(this._strProductCode);
			sb.Append(":");
			sb.Append(this._intQuantity);
			sb.Append(":");
			sb.Append(LicenseHelper.DateStamp(this._dtDateIssued));
			sb.Append(":");
			// The expiry date and its ":" are emitted only when an expiry exists. A perpetual
			// record therefore has one field fewer, rather than an empty field between separators.
			if(this._dtDateExpires.HasValue)
			{
				sb.Append(LicenseHelper.DateStamp(this._dtDateExpires.Value));
				sb.Append(":");
			}

			// The options append their own text at this point. The field order here must match the
			// order used when the signature was produced, or any existing signature stops
			// matching.
			this._licenseOptions.AddValidationString(sb);
			
			sb.Append(this._uriDomain.AbsoluteUri);
			sb.Append(":");
			sb.Append(this._strAPIRoot);
			sb.Append(":");
			sb.Append(this._strProductPath);
			
			// Whitespace is removed and the text lowercased, so the signature ignores spacing and
			// letter case. For example, "Bluefield Works" and "bluefieldworks" yield the same
			// string, so a signature made over one will still match the other.
			return rx.Replace(sb.ToString(), string.Empty).ToLowerInvariant();
		}

		/// <summary>
		/// Null or empty input becomes an empty string. Spaces, tabs and both kinds of slash are
		/// trimmed from the ends, so "/API/Product/" is stored as "API/Product".
		/// </summary>
		private string CleanPath(string strIn)
		{
			if(string.IsNullOrEmpty(strIn)) { return string.Empty; }
			return strIn.Trim(this._acTrim);
		}
	}
}
