/*
 * Declares a cloneable license record holding identity, licensee, product, quantity, issue and
 * expiry dates and an option collection, with validation and methods that turn a record into
 * shipping, free or evaluation form. An internal companion interface covers XML writing, XML
 * reading that returns a signature separately, and building a validation string. Each option
 * carries a role, a name and an optional expiry date.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface
{
	public interface ILicenseRecord : ICloneable
	{
		#region Properties

		int Version { get; }

		Guid ID { get; set; }

		string ComputerID { get; set; }

		string Issuer { get; }

		string Licensee { get; set; }

		string Owner { get; set; }

		string ProductName { get; set; }

		string ProductCode { get; set; }

		int Quantity { get; set; }

		DateTime DateIssued { get; set; }

		DateTime? DateExpires { get; set; }

		ILicenseOptionCollection LicenseOptions { get; }

		Uri Domain { get; }

		string APIRoot { get; }

		string ProductPath { get; set; }

		#endregion Properties

		#region Methods

		bool Validate();

		void MakeShipping();

		/// <summary>
		/// Days are nullable here, unlike MakeEvaluation, which also takes a machine ID.
		/// </summary>
		void MakeFree(int? intDays);

		void MakeEvaluation(string strMachineID, int intDays);

		#endregion Methods
	}

	internal interface ILicenseRecordInt
	{
		void WriteXML(XmlWriter xmlWriter);

		/// <summary>
		/// The signature comes back through the out parameter, not as a record property.
		/// </summary>
		void ReadXML(XmlReader xmlReader, out string signature);

		string MakeValidationString();
	}

	/// <summary>
	/// IEnumerable&lt;T&gt; already extends the non-generic IEnumerable, so naming both adds
	/// nothing.
	/// </summary>
	public interface ILicenseOptionCollection : System.Collections.Generic.IEnumerable<ILicenseOption>, System.Collections.IEnumerable
	{
		#region Properties

		int Count { get; }

		int Weight { get; }

		ILicenseOption this[int intIndex] { get; }

		#endregion Properties

		#region Methods

		ILicenseOption Add(string strCode, string strName);

		ILicenseOption Add(string strCode, string strName, DateTime? dtDateExpires);

		bool Remove(string strCode);

		void Clear();

		int IndexOf(string strCode);

		bool HaveOption(string strCode);

		IEnumerable<ILicenseOption> OptionRoles();

		IEnumerable<ILicenseOption> ValidOptionRoles();

		#endregion Methods
	}

	public interface ILicenseOption
	{
		#region Properties

		string Role { get; }

		string Name { get; }

		DateTime? DateExpires { get; }

		#endregion Properties

		#region Methods

		bool IsValid();

		#endregion Methods
	}
}
