/*
 * Leaf block holding literal template text, appended unchanged on render. The setter and TrimEnd
 * are internal, letting the text be trimmed after the block is created.
 */
using System;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockText : Block
	{
		// Privates
		private string _strText = string.Empty;
		
		// C'tor
		public BlockText (IBlockContainer bcParent, string strText) 
			: base(bcParent)
		{
			_strText = strText;
		}

		// Props
		public string Text
		{
			get { return _strText;}
			internal set { _strText = value; }
		}

		// Override - output text.
		public override void Render (TokenResolverBatch tokenResolver, StringBuilder sbOutput)
		{
			sbOutput.Append(_strText);
		}
		
		internal void TrimEnd(char[] acTrim)
		{
			_strText = _strText.TrimEnd(acTrim);
		}
	}
}
