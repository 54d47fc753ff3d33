/*
 * Measures the visible text under block, structure and text container elements during an HTML
 * parse. Each text block is entity-decoded and stripped of whitespace, and text anywhere inside a
 * TextContaminator element is skipped. Text counts when a text container sits at a greater stack
 * index than a block container, or when the innermost open tag is a div. Its length is then added
 * to the "ContentTextSize" fact of every matching element on the tag stack and to a running total,
 * and the block container's "ContentTextCount" fact is raised by one. OnBegin resets the total and
 * registers the facts, so both cover only the current parse.
 */
using System;
using System.Text.RegularExpressions;

using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

//set tabstop=4: set softtabstop=4: set shiftwidth=4: set expandtab

namespace WelmeLio.Core.WEB.Markup.HTML.Meta {
	public class MetaContentSize : IHTMLProcessor {
		// - Declarations --------------------
		#region Variable

		private HTMLTextDecoder		_textDecoder;

		/// <summary>
		/// Per element, the summed non-whitespace text length counted beneath it.
		/// </summary>
		private Fact<int>			_factTextSize;
		/// <summary>
		/// Per block container, how many counted text blocks were attributed to it.
		/// </summary>
		private Fact<int>			_factTextCount;

		/// <summary>
		/// Sum of every counted length; skipped or uncontained text never reaches it.
		/// </summary>
		private int					_intTotalTextSize;

		// -----------------------------------
		#endregion


		// - Properties ----------------------
		#region Properties

		public int TotalTextSize {
			get { return this._intTotalTextSize; }
		}

		// -----------------------------------
		#endregion


		// - Public Methods : IHTMLProcessor Methods ------
		#region Methods

		public void OnBegin( IHTMLParser htmlParser ) {
			// Reset before registering facts so a reused processor starts each parse from zero.
			this._intTotalTextSize	= 0;
			this.Initialise( htmlParser );
		}

		public void OnEnd( IHTMLParser htmlParser ) { }

		public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle ) { }

		public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText ) {
			// For example, "  a &amp; b " decodes and strips to "a&b", giving a length of 3.
			int		intLength		= this.CleanText( elementText.Content ).Length;

			// Blocks that are empty or whitespace-only return before any stack lookups.
			if ( intLength > 0 ) {
				if ( this.InContaminator( htmlParser ) )
					return;
				int		intIndexBlock	= htmlParser.TagStack.IndexOf( 0, MetaFilters.BlockContainer );
				int		intIndexText	= htmlParser.TagStack.IndexOf( 0, MetaFilters.TextContainer );

				if ( (intIndexBlock != -1 && intIndexText != -1 && intIndexText > intIndexBlock) || htmlParser.TagStack.LastElementID == TagID.div ) {
					HTMLElementOpen	elementTextLead	= htmlParser.TagStack[ intIndexBlock ] as HTMLElementOpen;
					if ( elementTextLead != null )
						this._factTextCount[ elementTextLead ]++;
					// Every block, structure or text container on the stack gets the length, so
					// outer containers accumulate the text of nested ones.
					foreach ( HTMLElement node in htmlParser.TagStack.Iterate( delegate( HTMLElement el ) { return ( MetaFilters.BlockContainer( el ) || MetaFilters.StructureContainer( el ) || MetaFilters.TextContainer( el ) ); } ) ) {
						this._factTextSize[ node ]	+= intLength;
					}

					this._intTotalTextSize	+= intLength;
				}
			}
		}

		public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose ) { }

		public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText ) { }

		public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText ) { }

		// -----------------------------------
		#endregion


		// - Private Methods -----------------
		#region Methods

		private void Initialise( IHTMLParser htmlParser ) {
			// Registered on the parser's fact store, which HTMLParser clears at the start of each
			// run.
			this._factTextSize	= htmlParser.MetaData.Facts.Register<int>( "ContentTextSize" );
			this._factTextCount	= htmlParser.MetaData.Facts.Register<int>( "ContentTextCount" );
		}

		private string CleanText( string htmlText ) {
			if ( String.IsNullOrEmpty( htmlText ) )
				return ( String.Empty );

			// The decoder is created on the first non-empty text and reused afterwards.
			this._textDecoder	= this._textDecoder ?? new HTMLTextDecoder();
			// Entities are decoded first, so "&amp;" counts as one character.
			return ( Regex.Replace( this._textDecoder.Decode( htmlText ), "\\s*", String.Empty ) );
		}

		/// <summary>
		/// True when any open element matches TextContaminator, so text at any depth beneath one is
		/// excluded.
		/// </summary>
		private bool InContaminator( IHTMLParser htmlParser ) {
			return ( htmlParser.TagStack.Find( MetaFilters.TextContaminator ) != null );
		}

		// -----------------------------------
		#endregion
	}
}
