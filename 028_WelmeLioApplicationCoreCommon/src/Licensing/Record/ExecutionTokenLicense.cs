/*
 * Holds one license's ID and validation status, which can be written to and read back from a
 * "License" XML element and appended to a validation string.
 */
using System;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Common.Licensing.Helper;

namespace WelmeLio.ApplicationCore.Common.Licensing.Record
{
	/// <summary>
	/// Class that represents a license
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public class ExecutionTokenLicense
	{
		private Guid _guidLicenseID;
		private LicenseValidationStatus _validationStatus;

		internal ExecutionTokenLicense()
		{
		}

		internal ExecutionTokenLicense(Guid guidLicenseID)
		{
			_guidLicenseID = guidLicenseID;
		}

		/// <summary>
		/// Copies both fields, so the new object's status can change without affecting the source.
		/// </summary>
		internal ExecutionTokenLicense(ExecutionTokenLicense licenseOption)
		{
			_guidLicenseID = licenseOption.LicenseID;
			_validationStatus = licenseOption.ValidationStatus;
		}

		/// <summary>
		/// Gets the license ID.
		/// </summary>
		/// <value>The license ID.</value>
		public Guid LicenseID => _guidLicenseID;

		/// <summary>
		/// Gets the license Validation status.
		/// </summary>
		/// <value>The license Validation status.</value>
		public LicenseValidationStatus ValidationStatus
		{
			get => _validationStatus;
			internal set => _validationStatus = value;
		}

		internal void WriteXML(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("License");
			LicenseHelper.WriteEntry(xmlWriter, "LicenseID", _guidLicenseID.ToString());
			LicenseHelper.WriteEntry(xmlWriter, "ValidationStatus", _validationStatus.ToString());
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Reads from the reader's current position and files each text node under the last element
		/// opened; it stops at the closing "License" tag or at the end of the stream.
		/// </summary>
		internal void ReadXML(XmlReader xmlReader)
		{
			string strLastElement = string.Empty;
			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						strLastElement = xmlReader.Name;
						break;
					case XmlNodeType.EndElement:
						// Clearing the name here keeps text after a closing tag from being stored
						// in the wrong field.
						strLastElement = string.Empty;
						if (xmlReader.Name == "License")
							return;
						break;
					case XmlNodeType.Text:
						switch (strLastElement)
						{
							case "LicenseID":
								_guidLicenseID = new Guid(xmlReader.Value);
								break;

							case "ValidationStatus":
								// Enum.Parse throws for a name that is not in
								// LicenseValidationStatus.
								_validationStatus = (LicenseValidationStatus)Enum.Parse(typeof(LicenseValidationStatus), xmlReader.Value);
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Appends "id:status:", for example "…:Valid:". The trailing colon lets several entries be
		/// chained on one builder.
		/// </summary>
		internal StringBuilder AddValidationString(StringBuilder sbOutput)
		{
			sbOutput.Append(_guidLicenseID);
			sbOutput.Append(":");
			sbOutput.Append(_validationStatus);
			sbOutput.Append(":");
			return sbOutput;
		}
	}
}
