/*
 * Counts h1/h2 headers, img tags and TextContainerSpecific elements, attributing each to a block
 * container on the open-tag stack. OnBegin registers three int facts. OnOpenTag picks the fact for
 * the tag, looks up a block container with Find and raises that element's value by one. Tags seen
 * while no block container is open are not counted.
 */
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

//set tabstop=4: set softtabstop=4: set shiftwidth=4: set expandtab

namespace WelmeLio.Core.WEB.Markup.HTML.Meta {
	public class MetaContentTagCount : IHTMLProcessor {
		// - Declarations --------------------
		#region Variable

		private Fact<int>			_factHeaderCount;
		/// <summary>
		/// Counts tags that are not h1, h2 or img but match TextContainerSpecific.
		/// </summary>
		private Fact<int>			_factSpecificCount;
		private Fact<int>			_factImgCount;

		// -----------------------------------
		#endregion


		// - Public Methods : IHTMLProcessor Methods ------
		#region Methods

		public void OnBegin( IHTMLParser htmlParser ) {
			this.Initialise( htmlParser );
		}

		public void OnEnd( IHTMLParser htmlParser ) { }

		public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle ) {
			IFact		factForOpenTag		= null;

			// h1 and h2 are matched before the filter runs, so they count as headers even if
			// TextContainerSpecific would also accept them.
			switch ( elementOpen.NameID ) {
				case TagID.h1 :
				case TagID.h2 :
					factForOpenTag		= this._factHeaderCount;
					break ;

				case TagID.img :
					factForOpenTag		= this._factImgCount;
					break ;

				default :
					if ( MetaFilters.TextContainerSpecific( elementOpen ) )
						factForOpenTag		= this._factSpecificCount;
					break ;
			}

			if ( factForOpenTag != null ) {
				// The element Find returns for BlockContainer receives the count; when Find
				// returns null, nothing is recorded.
				HTMLElement		elementParent		= htmlParser.TagStack.Find( MetaFilters.BlockContainer );
				if ( elementParent != null ) {
					// Read then write back: a block already holding 2 images goes to 3.
					int			intValue			= factForOpenTag.GetValue<int>( elementParent );
					factForOpenTag.SetValue<int>( elementParent, intValue +1 );
				}
			}
		}

		public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText ) { }

		public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose ) { }

		public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText ) { }

		public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText ) { }

		// -----------------------------------
		#endregion


		// - Private Methods -----------------
		#region Methods

		private void Initialise( IHTMLParser htmlParser ) {
			// These names key the counts in the parser's fact store, where other code can read
			// them during the run.
			this._factHeaderCount	= htmlParser.MetaData.Facts.Register<int>( "ContentHeaderCount" );
			this._factSpecificCount	= htmlParser.MetaData.Facts.Register<int>( "ContentSpecificCount" );
			this._factImgCount		= htmlParser.MetaData.Facts.Register<int>( "ContentImgCount" );
		}

		// -----------------------------------
		#endregion
	}
}
