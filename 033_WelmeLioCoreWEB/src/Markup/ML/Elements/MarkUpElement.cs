/*
 * Base record of a markup item holding its structure kind, an optional name and text content;
 * derived classes build it through protected constructors, one of which leaves Name null and one
 * of which copies another element.
 */
namespace WelmeLio.Core.WEB.Markup.ML.Elements
{
	public class MarkUpElement
	{
		private readonly StructureType	_structTag;
		private string							_strName;
		private string							_strContent;

		protected MarkUpElement					( StructureType structTag, string strName,
															 string strContent )
		{
			_structTag        = structTag;
			_strName          = strName;
			_strContent       = strContent;
		}
		protected MarkUpElement					( StructureType structTag,
															 string strContent )
		{
			_structTag        = structTag;
			_strName          = null;
			_strContent       = strContent;
		}
		/// <summary>
		/// Copies the three fields one by one; strings are immutable, so changing Name or Content
		/// on the copy leaves the source unchanged.
		/// </summary>
		protected MarkUpElement					( MarkUpElement elementCopy )
		{
			_structTag        = elementCopy._structTag;
			_strName          = elementCopy._strName;
			_strContent       = elementCopy._strContent;
		}

		public StructureType Structure  => _structTag;

		public string Name
		{
			get => _strName;
			set => _strName = value;
		}

		public string Content
		{
			get => _strContent;
			set => _strContent = value;

		}
		/// <summary>
		/// Null and empty content both give 0, so callers need no null check.
		/// </summary>
		public int ContentSize
		{
			get
			{
				if (string.IsNullOrEmpty(_strContent)) return 0;
				return _strContent.Length;
			}
		}
		public bool HaveContent				() => !string.IsNullOrEmpty(_strContent);
	}
}
