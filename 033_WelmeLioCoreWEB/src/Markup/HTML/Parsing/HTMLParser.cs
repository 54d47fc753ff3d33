/*
 * Streams HTML through the MarkUpParser base and fans each element out to an IHTMLProcessor's
 * callbacks, keeping a stack of open tags that processors read while handling events.
 * CreateElement links each close tag to its open tag on the stack. PreProcessElement pushes open
 * tags that need closing, and PostProcessElement pops them, enters script/style blocks and toggles
 * whitespace compaction. A run goes _ProcessInitialise, OnBegin, DisperseElements, OnEnd, then
 * _ProcessFinalise in a finally block; ProcessSnippet calls neither OnBegin nor OnEnd. Overloads
 * taking several processors wrap them in a single ProcessorRelay.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

using WelmeLio.Core.WEB.Markup.HTML.PipeLine;

using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Parser;

using WelmeLio.Core.Text.Serialisation.Shared;

//set tabstop=4: set softtabstop=4: set shiftwidth=4: set expandtab

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing {
	public class HTMLParser : MarkUpParser<HTMLElement>, IHTMLParserStream, IHTMLParser {
		// - Declarations --------------------
		#region Variables

		private bool				_bProcessing;

		// Core
		private readonly StackElement	_tagStack;
		/// <summary>
		/// Maps tag names to TagID, with TagID.Unknown as the fallback.
		/// </summary>
		private readonly EnumCache<TagID>	_tagIDCache;


		// Document
		private FactStore			_factStore;

		// -----------------------------------
		#endregion


		// - Properties ----------------------
		#region Variables

		public IElementStack TagStack {
			get { return this._tagStack; }
		}

		public FactStore MetaData {
			// Created on first use. _ProcessFinalise sets it to null, so facts must be read before
			// a run returns, for example in OnEnd.
			get { return this._factStore ?? (this._factStore = new FactStore()); }
		}

		// -----------------------------------
		#endregion


		// - Public Methods ------------------
		#region Methods

		public HTMLParser() : base() {
			this._tagStack	= new StackElement();

			this._tagIDCache	= new EnumCache<TagID>( TagID.Unknown, 25 );
		}

		//----------------------


		// +Process
		

		public void ProcessSource( string strHTML, IHTMLProcessor htmlProcessor ) {
			this.ProcessSource( strHTML, htmlProcessor, null );
		}

		public void ProcessSource( string strHTML, IHTMLProcessor htmlProcessor, Func<bool> funcRunning ) {
			// The StringReader is disposed only after the whole run has finished.
			using ( StringReader textReader = new StringReader( strHTML ) )
				this.ProcessSource( textReader, htmlProcessor, funcRunning );
		}

		public void ProcessSource( TextReader textReader, IHTMLProcessor htmlProcessor ) {
			this.ProcessSource( textReader, htmlProcessor, null );
		}

		public void ProcessSource( TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcRunning ) {
			// A nested or overlapping call on the same instance returns without parsing or calling
			// the processor.
			if ( this._bProcessing )
				return ;

			try {
				// Initialising first gives OnBegin an empty stack and a cleared fact store to
				// register facts in.
				this._ProcessInitialise();

				htmlProcessor.OnBegin( this );

				HTMLParser.DisperseElements( this, this._ProcessSource( textReader ), htmlProcessor, funcRunning );

				htmlProcessor.OnEnd( this );
			} finally {
				// Runs even if a processor throws, so the stack is cleared and the busy flag
				// released.
				this._ProcessFinalise();
			}
		}

		public void ProcessSnippet( string strHTML, IHTMLProcessor htmlProcessor ) {
			this.ProcessSnippet( strHTML, htmlProcessor, null );
		}

		public void ProcessSnippet( string strHTML, IHTMLProcessor htmlProcessor, Func<bool> funcRunning ) {
			using ( StringReader textReader = new StringReader( strHTML ) )
				this.ProcessSnippet( textReader, htmlProcessor, funcRunning );
		}

		public void ProcessSnippet( TextReader textReader, IHTMLProcessor htmlProcessor ) {
			this.ProcessSnippet( textReader, htmlProcessor, null );
		}

		public void ProcessSnippet( TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcRunning ) {
			if ( this._bProcessing )
				return ;

			try {
				this._ProcessInitialise();
				// Unlike ProcessSource, the processor receives only element callbacks, with no
				// OnBegin or OnEnd.
				HTMLParser.DisperseElements( this, this._ProcessSource( textReader ), htmlProcessor, funcRunning );

			} finally {
				this._ProcessFinalise();
			}
		}

		//----------------------


		// Common Static

		public static void DisperseElements( IHTMLParser htmlParser, IEnumerable<HTMLElement> enumElements, IHTMLProcessor htmlProcessor, Func<bool> funcRunning ) {
			// Checked before each element; returning false stops dispersal, and ProcessSource
			// still calls OnEnd afterwards.
			if ( funcRunning != null ) {
				foreach ( HTMLElement elementPage in enumElements ) {
					if ( !funcRunning() )
						return ;
					HTMLParser.DisperseElement( htmlParser, elementPage, htmlProcessor );
				}
			} else {
				foreach ( HTMLElement elementPage in enumElements )
					HTMLParser.DisperseElement( htmlParser, elementPage, htmlProcessor );
			}
		}

		public static void DisperseElement( IHTMLParser htmlParser, HTMLElement elementPage, IHTMLProcessor htmlProcessor ) {
			// Open and self-closed tags both go to OnOpenTag, told apart by bSingle, and Xml
			// shares OnDirective; structure types not listed get no callback.
			switch ( elementPage.Structure ) {
				case StructureType.TagOpen :
					htmlProcessor.OnOpenTag( htmlParser, (HTMLElementOpen) elementPage, false );
					break ;

				case StructureType.TagSingle :
					htmlProcessor.OnOpenTag( htmlParser, (HTMLElementOpen) elementPage, true );
					break ;

				case StructureType.Text :
					htmlProcessor.OnTextBlock( htmlParser, (HTMLElementText) elementPage );
					break ;

				case StructureType.TagClose :
					htmlProcessor.OnCloseTag( htmlParser, (HTMLElementClose) elementPage );
					break ;

				case StructureType.Directive :
				case StructureType.Xml :
					htmlProcessor.OnDirective( htmlParser, (HTMLElementText) elementPage );
					break ;

				case StructureType.Comment :
					htmlProcessor.OnComment( htmlParser, (HTMLElementText) elementPage );
					break ;

			}
		}

		//----------------------

		public void ProcessSource( string strHTML, IEnumerable<IHTMLProcessor> enumProcessors ) {
			// Each call builds a new relay over the given sequence.
			this.ProcessSource( strHTML, new ProcessorRelay( enumProcessors ), null );
		}

		public void ProcessSource( string strHTML, IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning ) {
			using ( StringReader textReader = new StringReader( strHTML ) )
				this.ProcessSource( textReader, new ProcessorRelay( enumProcessors ), funcRunning );
		}

		//----------------------

		public void ProcessSource( TextReader textReader, IEnumerable<IHTMLProcessor> enumProcessors ) {
			this.ProcessSource( textReader, new ProcessorRelay( enumProcessors ), null );
		}

		public void ProcessSource( TextReader textReader, IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning ) {
			this.ProcessSource( textReader, new ProcessorRelay( enumProcessors ), funcRunning );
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
					HTMLElementClose elementClose = new HTMLElementClose( structTag, this._tagIDCache.Parse( strName ), strName, strContent );
					// Bound while the open tag is still on the stack, since PostProcessElement
					// pops it later; this is null when FindMatching finds nothing or the match is
					// not an HTMLElementOpen.
					elementClose.OpenTag	= this._tagStack.FindMatching( elementClose.NameID ) as HTMLElementOpen;
					return ( elementClose ) ;

				case StructureType.Xml :
				case StructureType.Directive :
					return ( new HTMLElementText( structTag, strName, strContent ) );

				default :
					// Remaining structures, such as text and comments, keep only their content.
					return ( new HTMLElementText( structTag, strContent ) );

			}
		}

		protected override void PreProcessElement( HTMLElement elementProcess ) {
			if ( elementProcess is HTMLElementOpen ) {
				// Void and self-closed tags are never pushed, so the stack holds only elements
				// still awaiting a close tag.
				if ( elementProcess.Structure != StructureType.TagSingle && TagFormat.HasClose( elementProcess.NameID ) ) {
					// Only tags that take a closing tag are pushed; void tags such as img and
					// self-closed tags never stay on the stack.
					this._tagStack.Push( elementProcess );
				}
			}
		}

		protected override void PostProcessElement( HTMLElement elementProcess ) {
			if ( elementProcess is HTMLElementOpen ) {
				switch ( elementProcess.NameID ) {
					case TagID.script :
					case TagID.style :
						// EnterEmbeddedBlock receives the enum name, "script" or "style".
						this.EnterEmbeddedBlock( elementProcess.NameID.ToString() );
						break ;
				}

				if ( TagFormat.FormatedInnerText( elementProcess.NameID ) ) {
					// Compaction stays off until a close tag leaves no formatted-text tag on the
					// stack.
					this.CompactWhiteSpace	= false;
				}
			} else {
				HTMLElementClose elementClose = elementProcess as HTMLElementClose;
				if ( elementClose != null ) {
					// Unwinding happens only for close tags that found an open tag, so stray close
					// tags leave the stack unchanged.
					if ( elementClose.HasOpenTag() )
						this._tagStack.PopUnwind( elementClose.NameID );

					// Nested formatted-text tags keep compaction off: closing an inner one while
					// an outer one is still open leaves it false.
					if ( !this.CompactWhiteSpace )
						this.CompactWhiteSpace = !this.TagStack.Contains( delegate( HTMLElement el ) { return TagFormat.FormatedInnerText( el.NameID ); } );
				}
			}
		}

		// -----------------------------------
		#endregion


		// - Internal Structure Methods ------
		#region Internal Methods

		private void _ProcessInitialise() {
			// Marks the parser busy so the guards in ProcessSource and ProcessSnippet reject
			// reentry.
			this._bProcessing		= true;
			this._tagStack.Clear();

			// An existing store is cleared and reused rather than replaced.
			if ( this._factStore != null )
				this._factStore.Clear();
		}

		private void _ProcessFinalise() {
			this._bProcessing		= false;
			this._tagStack.Clear();

			// Afterwards MetaData creates a fresh, empty store on next access.
			this._factStore			= null;
		}

		// -----------------------------------
		#endregion
	}
}
