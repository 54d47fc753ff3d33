/*
 * Renders its children only when its condition holds. Without an operator or value, the left path
 * must resolve to boolean true. Otherwise both sides go to EvaluateComparision; e.g. Count
 * resolving to 5 with ">" and "3" converts "3" to an int and passes.
 */
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Extensions;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockCondition : BlockContainer
	{
		private readonly string _strLeftProperty = string.Empty;
		private readonly string _strComparision  = string.Empty;
		private readonly string _strRightProperty  = string.Empty;
		
		public BlockCondition (IBlockContainer bcParent, string strLeftProperty, string strComparision, string strRightProperty)
			: base(bcParent)
		{
			_strLeftProperty     = strLeftProperty;
			_strComparision      = strComparision;
			_strRightProperty      = strRightProperty;
		}

		// Publics
		public override void Render (TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			var isBlockNeeded = false;
			
			// An operator given without a value also falls back to the boolean test.
			if (string.IsNullOrEmpty(_strComparision) || string.IsNullOrEmpty(_strRightProperty))
			{
				isBlockNeeded = tokenResolver.EvaluateCondition(_strLeftProperty);
			}
			else
			{
				isBlockNeeded = TokenResolverExtensions.EvaluateComparision(tokenResolver, _strLeftProperty, _strComparision, _strRightProperty);
			}
			
			if (isBlockNeeded)
			{
				RenderChildren(tokenResolver, sbOutput);
			}
		}
	}
}
