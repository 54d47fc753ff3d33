/*
 * Parses HTML into the same element types as HTMLParser but keeps no tag stack, so close tags are
 * never linked to open tags and nothing is pushed or popped. It still enters embedded blocks for
 * script and style, and it turns whitespace compaction off on tags with formatted inner text.
 */
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Parser;

using WelmeLio.Core.Text.Serialisation.Shared;

//set tabstop=4: set softtabstop=4: set shiftwidth=4: set expandtab

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing {
	public class HTMLParserInline : MarkUpParser<HTMLElement> {
		// - Declarations --------------------
		#region Variables

		private readonly EnumCache<TagID>	_tagIDCache;

		// -----------------------------------
		#endregion


		// - Public Methods ------------------
		#region Methods

		public HTMLParserInline() : base() {
			this._tagIDCache	= new EnumCache<TagID>( TagID.Unknown, 25 );
		}

		// -----------------------------------
		#endregion


		// - MarkUpParser Methods ------------
		#region Methods

		protected override HTMLElement CreateElement( StructureType structTag, string strName, string strContent ) {
			switch ( structTag ) {
				case StructureType.TagOpen :
				case StructureType.TagSingle :
					return ( new HTMLElementOpen( structTag, this._tagIDCache.Parse( strName ), strName, strContent ) );

				case StructureType.TagClose :
					// Close tags get no OpenTag link here, because no stack exists to search.
					return ( new HTMLElementClose( structTag, this._tagIDCache.Parse( strName ), strName, strContent ) );

				case StructureType.Xml :
				case StructureType.Directive :
					return ( new HTMLElementText( structTag, strName, strContent ) );

				default :
					return ( new HTMLElementText( structTag, strContent ) );

			}
		}

		/// <summary>
		/// No stack is kept, so nothing needs doing before an element is handled.
		/// </summary>
		protected override void PreProcessElement( HTMLElement elementProcess ) {
		}

		protected override void PostProcessElement( HTMLElement elementProcess ) {
			if ( elementProcess is HTMLElementOpen ) {
				switch ( elementProcess.NameID ) {
					case TagID.script :
					case TagID.style :
						this.EnterEmbeddedBlock( elementProcess.NameID.ToString() );
						break ;
				}

				if ( TagFormat.FormatedInnerText( elementProcess.NameID ) ) {
					this.CompactWhiteSpace	= false;
				}
			} else if ( elementProcess is HTMLElementClose ) {
				// Without a stack, compaction depends on the closing tag alone: closing a
				// formatted-text tag sets it to true, and closing any other tag leaves it false.
				if ( !this.CompactWhiteSpace )
					this.CompactWhiteSpace = TagFormat.FormatedInnerText( elementProcess.NameID );
			}
		}

		// -----------------------------------
		#endregion
	}
}
