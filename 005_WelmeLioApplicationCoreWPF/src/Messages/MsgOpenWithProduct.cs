/*
 * Immutable message pairing a product code with a file name; both values are set once in the
 * constructor and only read afterwards through the two properties.
 */
namespace WelmeLio.ApplicationCore.WPF.Messages
{
	public class MsgOpenWithProduct
	{
		#region Data

		private readonly string _productCode;
		private readonly string _fileName;

		#endregion

		#region Constructors

		public MsgOpenWithProduct(string productCode, string fileName)
		{
			_productCode = productCode;
			_fileName = fileName;
		}

		#endregion

		#region Public Properties

		public string ProductCode
		{
			get
			{
				return _productCode;
			}
		}

		public string FileName
		{
			get
			{
				return _fileName;
			}
		}

		#endregion
	}
}
