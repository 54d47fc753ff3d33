/*
 * Abstract product description that subclasses fill in; only LicenseDuration and IsProduct have
 * defaults, and its text form is Name.
 */
using System.Drawing;

namespace WelmeLio.Internal.Descriptor
{
	public abstract class ProductInfo
	{
		public abstract string Code { get; }
		public abstract string Name { get; }
		public abstract string Description { get; }
		public abstract Image Icon { get; }
		public abstract string ProductPath { get; }
		public abstract string OnlineHome { get; }
		public abstract bool IsFree { get; }
		/// <summary>
		/// Nullable, so an override can return null instead of a day count; the default is 30.
		/// </summary>
		public virtual int? LicenseDuration
		{
			get
			{
				return 30; //30 Days
			}
		}
		public virtual bool IsProduct
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returning Name means any place that turns the object into text shows the product name.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
