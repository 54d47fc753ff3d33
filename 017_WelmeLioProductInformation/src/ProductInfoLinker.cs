/*
 * Describes one product by overriding each ProductInfo property with a fixed value: a short code,
 * display name, HTML description, embedded icon, path strings and a free flag.
 */
using System.Linq;

using Descriptor = WelmeLio.Product.Descriptor;

namespace WelmeLio.Product.Information
{
	public class ProductInfoLinker : Descriptor.ProductInfo
	{
		public override string Code
		{
			get { return "LINKR" ; }
		}

		public override string Name
		{
			get { return "Draverex's Linker" ; }
		}

		public override string Description
		{
			get
			{
				// Returns HTML that still contains the <%CompanyAnchor%> and <%ProductName%>
				// tokens, since nothing here substitutes them.
				return
@"<p><strong>Coming soon from <%CompanyAnchor%>:</strong></p>" +
@"<p><%ProductName%> is a utility to organise all your useful links and do Internet based research.</p>" ;
			}
		}

		public override System.Drawing.Image Icon
		{
			get { return Properties.Resources.Linker_4_32x32x32 ; }
		}

		public override string ProductPath
		{
			get { return "GarridorLinker" ; }
		}

		public override string OnlineHome
		{
			get { return "Products/GarridorLinker" ; }
		}

		public override bool IsFree
		{
			get { return true ; }
		}
	}
}
