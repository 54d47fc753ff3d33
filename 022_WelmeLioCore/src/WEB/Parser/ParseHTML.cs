/*
 * A streaming HTML tokenizer that walks a page string once and yields text runs, open tags and
 * close tags as TagHTML objects holding offsets into the source. Open tags that expect a close are
 * pushed onto a TagCollection stack. A close tag pops back to the nearest open tag with the same
 * ID and is linked to it, which gives it InnerText and OuterText. Objects are reused: one text
 * object, one object for tags without a close and one close object are updated in place for each
 * yield, and popped open tags are recycled through a spare list, so a yielded object can be
 * overwritten once the enumeration moves on. ProcessPageToTarget drives the same enumeration and
 * dispatches each item to an IParseHTMLTarget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.Common;
using WelmeLio.Core.Text.Serialisation.Markup.Extensions;

namespace WelmeLio.Core.WEB.Parser
{
	public class ParseHTML
	{
		// Tag ID list inspired by:
		//   http://www.w3schools.com/TAGS/ref_byfunc.asp
		//
		// Alwasy put new ID's at the end of the list (Value saved in databases).
		//
		public enum TagID
		{
			/// <summary>
			/// None marks text runs, and Unknown is what the cache returns for names it cannot map.
			/// </summary>
			None,
			Unknown,
			a,
			abbr,
			acronym,
			address,
			area,
			b,
			/// <summary>
			/// The @ prefix escapes the C# keywords base and object so the member names still equal
			/// the tag names.
			/// </summary>
			@base,
			bdo,
			big,
			blockquote,
			body,
			br,
			button,
			caption,
			center,
			cite,
			code,
			col,
			colgroup,
			dd,
			del,
			dfn,
			div,
			dl,
			document,
			dt,
			em,
			fieldset,
			font,
			form,
			h1,
			h2,
			h3,
			h4,
			h5,
			h6,
			head,
			hr,
			html,
			i,
			img,
			input,
			ins,
			kbd,
			label,
			legend,
			li,
			link,
			map,
			meta,
			nobr,
			noscript,
			@object,
			ol,
			optgroup,
			option,
			p,
			param,
			pre,
			q,
			samp,
			script,
			select,
			small,
			span,
			strong,
			style,
			sub,
			sup,
			table,
			tbody,
			td,
			textarea,
			tfoot,
			th,
			thead,
			title,
			tr,
			tt,
			u,
			ul,
			var,
		};
		// --------------------------------------------------------------------------
		// HTML Tag constants
		// --------------------------------------------------------------------------
		public enum TagType
		{
			/// <summary>
			/// These are the values ProcessPageToTarget switches on to choose a callback.
			/// </summary>
			Text,
			Open,
			Close
		};
		#region private structs: WordPos
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		internal struct WordPos
		{
			/// <summary>
			/// A span in the page string. Setting EndOffset keeps Offset and recomputes Length, so
			/// Offset must be set first.
			/// </summary>
			public Int32 Offset;
			public Int32 Length;
			public Int32 EndOffset
			{
				get
				{
					return (this.Offset + this.Length);
				}
				set
				{
					this.Length = (value - this.Offset);
				}
			}
			public void Reset()
			{
				this.Offset = 0;
				this.Length = 0;
			}
		};
		#endregion
		#region public class: TagHTML
		//------------------------------------------------------------------
		// 
		//------------------------------------------------------------------
		public class TagHTML
		{
			/// <summary>
			/// _strSource is the whole page, so TagText and every other text property is cut from
			/// it with Substring on each read.
			/// </summary>
			readonly String         _strSource;
			WordPos                 _wpTag;
			String                  _strName;
			TagID                   _tiTag         = TagID.Unknown;
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal TagHTML(String strSource)
			{
				_strSource      = strSource;
			}
			public virtual TagType Type
			{
				get
				{
					return TagType.Text;
				}
			}
			public String Name
			{
				get
				{
					return _strName;
				}
			}
			public TagID ID
			{
				get
				{
					return _tiTag;
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public static bool HasCloseTag(TagID tiCheck)
			{
				// Lists the IDs treated as having no close tag: the void elements here plus option
				// and Unknown. Such open tags are never pushed, so close tags for these IDs never
				// find a match.
				switch (tiCheck)
				{
					case TagID.Unknown:
					case TagID.area:
					case TagID.br:
					case TagID.col:
					case TagID.hr:
					case TagID.img:
					case TagID.input:
					case TagID.link:
					case TagID.meta:
					case TagID.option:
					case TagID.param:
						return (false);
				}
				return (true);
			}
			public String TagText
			{
				get
				{
					return (this.GetSourceSection(_wpTag.Offset, _wpTag.Length));
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal virtual void UpdateTag(String strName, TagID tiTag, WordPos[] awpWords)
			{
				this._strName    = strName;
				this._tiTag      = tiTag;
				// awpWords[0] is the whole tag from '<' through '>', or the text run for a text
				// object.
				this._wpTag      = awpWords[0];
			}
			internal virtual void Reset()
			{
				this._wpTag.Reset();
				this._strName     = null;
				this._tiTag       = TagID.Unknown;
			}
			internal WordPos TagPosition
			{
				get
				{
					return ( this._wpTag );
				}
			}
			/// <summary>
			/// Substring throws if the span runs past the source, so positions must come from the
			/// same string given to the constructor.
			/// </summary>
			protected String GetSourceSection(Int32 intStartPos, Int32 intLength)
			{
				return (_strSource.Substring(intStartPos, intLength));
			}
		}
		#endregion
		#region public class: TagOpen
		//------------------------------------------------------------------
		// 
		//------------------------------------------------------------------
		public class TagOpen : TagHTML
		{
			/// <summary>
			/// _wpParams is the span after the name and its following whitespace, up to but not
			/// including '&gt;'.
			/// </summary>
			WordPos                 _wpParams;
			ParameterBag    i_pbParams;
			bool                    _bCompileParams = true;
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal TagOpen(String strSource) : base(strSource)
			{ }
			//----------------------------------------------------------
			//----------------------------------------------------------
			public override TagType Type
			{
				get
				{
					return TagType.Open;
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public String Parameters
			{
				get
				{
					return (this.GetSourceSection (this._wpParams.Offset, this._wpParams.Length));
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public ParameterBag ParsedParamters
			{
				get
				{
					// Parses lazily: the bag is created once, and it is refilled from Parameters
					// only when UpdateTag or Reset has set _bCompileParams. Repeated reads on the
					// same tag therefore reuse the parsed result.
					if (this.i_pbParams == null)
					{
						this.i_pbParams = new ParameterBag();
					}
					if (this._bCompileParams)
					{
						this.i_pbParams.Clear(); this.i_pbParams.AddFromHTMLParams(this.Parameters);
						this._bCompileParams = false;
					}
					return  (this.i_pbParams);
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal override void UpdateTag(String strName, TagID tiTag, WordPos[] awpWords)
			{
				// awpWords[2] must hold the parameter span. Setting the flag makes the next
				// ParsedParamters read reparse for the new tag.
				this._wpParams		= awpWords[2];
				this._bCompileParams = true;
				base.UpdateTag(strName, tiTag, awpWords);
			}
			internal override void Reset()
			{
				// The bag instance is kept and only cleared, so a recycled tag reuses it.
				if (this.i_pbParams != null)
				{
					this.i_pbParams.Clear();
				}
				this._wpParams.Reset();
				this._bCompileParams = true;
				base.Reset();
			}
		}
		#endregion
		#region public class: TagClose
		//------------------------------------------------------------------
		// 
		//------------------------------------------------------------------
		public class TagClose : TagHTML
		{
			/// <summary>
			/// The matched open tag, or null when no match was found.
			/// </summary>
			TagOpen         i_toOpenTag;
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal TagClose(String strSource) : base(strSource)
			{ }
			//----------------------------------------------------------
			//----------------------------------------------------------
			public override TagType Type
			{
				get
				{
					return TagType.Close;
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public TagOpen OpenTag
			{
				get
				{
					return ( this.i_toOpenTag );
				}
				internal set
				{
					this.i_toOpenTag = value;
				}
			}
			public String InnerText
			{
				get
				{
					// Covers the text between the end of the open tag and the start of this close
					// tag. For "<p>hi</p>" the open tag ends at 3 and the close tag starts at 5,
					// giving Substring(3, 2) = "hi". Whitespace after the open tag is included,
					// because it is skipped only when reporting text runs.
					if (this.i_toOpenTag != null)
						return (this.GetSourceSection( this.i_toOpenTag.TagPosition.EndOffset,
							this.TagPosition.Offset - this.i_toOpenTag.TagPosition.EndOffset ));

					return (String.Empty);
				}
			}
			public String OuterText
			{
				get
				{
					// For "<p>hi</p>" the open tag starts at 0 and this tag ends at 9, giving the
					// whole string.
					if (this.i_toOpenTag != null)
						return (this.GetSourceSection( this.i_toOpenTag.TagPosition.Offset,
							this.TagPosition.EndOffset - this.i_toOpenTag.TagPosition.Offset ));

					return (String.Empty);
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public bool HasCloseTag()
			{
				return (this.i_toOpenTag != null);
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal override void Reset()
			{
				this.i_toOpenTag = null;
				base.Reset();
			}
		}
		#endregion
		#region public class: TagCollection
		//------------------------------------------------------------------
		// 
		//------------------------------------------------------------------
		public class TagCollection
		{
			//----------------------------------------------------------
			//----------------------------------------------------------
			String                 _strSource             = String.Empty;
			/// <summary>
			/// _lstTags is the open-tag stack with the innermost tag last. _lstSpares holds popped
			/// TagOpen objects for CreatePush to reuse.
			/// </summary>
			readonly List<TagHTML> _lstTags               = new List<TagHTML>();
			readonly List<TagHTML> _lstSpares             = new List<TagHTML>();
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal TagCollection()
			{
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public Int32 Count
			{
				get
				{
					return (_lstTags.Count);
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public Boolean Contains(TagID tiFind)
			{
				return (this.Find(tiFind) != -1);
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public Int32 Find(TagID tiFind)
			{
				// Searches from the top, so the innermost open tag with that ID is found; returns
				// -1 if there is none.
				for (Int32 intEach = (_lstTags.Count - 1); intEach >= 0; --intEach)
				{
					if (_lstTags[intEach].ID == tiFind)
					{
						return (intEach);
					}
				}
				return (-1);
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			public TagHTML this[Int32 intIndex]
			{
				get
				{
					return (_lstTags[intIndex]);
				}
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal void BeforeParse(String strSource)
			{
				// Storing the source makes new TagOpen objects point at this page. Clearing the
				// spares means every recycled tag also belongs to it, since each TagOpen keeps the
				// source it was built with.
				this._strSource = strSource;
				this._lstSpares.Clear();
				this._lstTags.Clear();
			}
			internal void AfterParse()
			{
				// Runs only when the enumeration is read to the end. Stopping early leaves the
				// stack and spares as they were until the next BeforeParse.
				this._strSource = String.Empty;
				this._lstSpares.Clear();
				this._lstTags.Clear();
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal TagOpen CreatePush()
			{
			    TagOpen toOpenTag;
				if (_lstSpares.Count > 0)
				{
					Int32 intIndex = (_lstSpares.Count - 1);
					// The cast holds because only CreatePush adds to _lstTags, and PopUnwind moves
					// only those items to the spares.
					toOpenTag =  (TagOpen)_lstSpares[intIndex];
					_lstSpares.RemoveAt(intIndex);
					// Reset clears the position, name, ID and parameters left from the tag's
					// previous use.
					toOpenTag.Reset();
				}
				else
				{
					toOpenTag = new TagOpen(this._strSource);
				}
				_lstTags.Add(toOpenTag);
				return (toOpenTag);
			}
			//----------------------------------------------------------
			//----------------------------------------------------------
			internal TagHTML PopUnwind(TagID tiRemove)
			{
				TagHTML toCopy = null;
				// Everything from the found index to the top moves to the spares, so unclosed tags
				// opened inside the match are dropped with it. For a stack [div, p, b] and ID p,
				// index 1 is found, b and then p are moved, [div] remains, and p is returned.
				int index = this.Find(tiRemove);
				if (index != -1)
				{
					toCopy = _lstTags[index];
					while (index < _lstTags.Count)
					{
						Int32 intLast = (_lstTags.Count - 1);
						TagHTML toRemove = _lstTags[intLast];
						_lstTags.RemoveAt(intLast);
						_lstSpares.Add(toRemove);
					}
				}
				// Returns null when no open tag has that ID, and the stack is then left unchanged.
				return (toCopy);
			}
		}
		#endregion
		#region public      : members
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		public ParseHTML()
		{
			this._chtTagStack = new TagCollection();
			// The cache is a field that is never reset, so it is kept across every parse done with
			// this instance.
			this._htcTagCache = new Text.Serialisation.Shared.EnumCache<TagID>(TagID.Unknown);
		}
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		public TagCollection TagStack
		{
			get
			{
				return (this._chtTagStack);
			}
		}
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		public IEnumerable<TagHTML> ProcessPage(String strPageHTML)
		{
			// Returns a lazy iterator, so nothing is parsed until it is enumerated. A second
			// enumeration started while one is running calls BeforeParse and clears the stack the
			// first one relies on.
			return (this.Process_Direct(strPageHTML));
		}
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		public void ProcessPageToTarget(String strPageHTML, IParseHTMLTarget pttTarget)
		{
			// OnBeginParse and OnEndParse bracket the callbacks; if a callback throws, OnEndParse
			// is not called.
			pttTarget.OnBeginParse(this);
			foreach (var toEach in this.Process_Direct(strPageHTML))
			{
				switch (toEach.Type)
				{
					case TagType.Open:
						pttTarget.OnEnterTag(this, (TagOpen)toEach);
						break;
					case TagType.Text:
						// Text runs are passed as strings cut from the page rather than as the
						// reused object.
						pttTarget.OnInnerText(this, toEach.TagText);
						break;
					case TagType.Close:
						pttTarget.OnExitTag(this, (TagClose)toEach);
						break;
				}
			}
			pttTarget.OnEndParse(this);
		}
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		public String GetUnknowTags()
		{
			return (this._htcTagCache.GetUnkownTags());
		}
		#endregion
		#region private     : members
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		readonly TagCollection                  _chtTagStack;
		readonly Text.Serialisation.Shared.EnumCache<TagID>        _htcTagCache;
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		IEnumerable<TagHTML> Process_Direct(String strPageHTML)
		{
			Int32                    intHTMLSize = 0;
			Int32                    intHTMLPos  = 0;
			Int32                    intLastEndPos = 0;
			Boolean                  bEndTag = false;
			// Index 0 holds the whole tag or text run, 1 the tag name and 2 the parameter text.
			// The array is shared by all tags, and UpdateTag copies the spans it needs.
			var                      awpPositions = new WordPos[3];
			// These three objects are reused for every text run, every tag without a close and
			// every close tag, so a yielded one is overwritten on a later step.
			var                      thText       = new TagHTML(strPageHTML);
			var                      toOpenTagClosed = new TagOpen(strPageHTML);
			var                      tcCloseTag   = new TagClose(strPageHTML);
			this._chtTagStack.BeforeParse(strPageHTML);
			intHTMLSize = strPageHTML.Length;
			while (intHTMLPos < intHTMLSize)
			{
				if (strPageHTML[intHTMLPos] == '<')
				{
					//----------------------------------
					// capture any text between end of last tag/text and start of this tag
					//----------------------------------
					if (intHTMLPos > intLastEndPos)
					{
						awpPositions[0].Offset = intLastEndPos;
						awpPositions[0].Length = (intHTMLPos - intLastEndPos);
						thText.UpdateTag (String.Empty, TagID.None, awpPositions);
						yield return thText;
					}
					//----------------------------------
					//----------------------------------
					bEndTag = false;
					awpPositions[0].Offset = intHTMLPos;
					++intHTMLPos;
					//----------------------------------
					//----------------------------------
					if (intHTMLPos < intHTMLSize && strPageHTML[intHTMLPos] == '/')
					{
						++intHTMLPos;
						bEndTag = true;
					}
					//----------------------------------
					//----------------------------------
					awpPositions[1].Offset = intHTMLPos;
					// The name is the run of letters and digits after '<' or '</', so "<!DOCTYPE"
					// or "<!--" gives an empty name.
					while (intHTMLPos < intHTMLSize)
					{
						if (Char.IsLetterOrDigit(strPageHTML[intHTMLPos]) == false)
							break;
						++intHTMLPos;
					}
					awpPositions[1].EndOffset = intHTMLPos;
					//----------------------------------
					//----------------------------------
					String strTagName = strPageHTML.Substring(awpPositions[1].Offset, awpPositions[1].Length).ToLower();
					TagID tidID = this._htcTagCache.Parse (strTagName);
					while (intHTMLPos < intHTMLSize)
					{
						if (Char.IsWhiteSpace(strPageHTML[intHTMLPos]) == false)
							break;
						++intHTMLPos;
					}
					//----------------------------------
					//----------------------------------
					awpPositions[2].Offset = intHTMLPos;
					// The parameter span ends at the first '>', even when that '>' sits inside a
					// quoted attribute value.
					while (intHTMLPos < intHTMLSize)
					{
						if (strPageHTML[intHTMLPos] == '>')
							break;
						++intHTMLPos;
					}
					awpPositions[2].EndOffset = intHTMLPos;
					++intHTMLPos;
					awpPositions[0].EndOffset = intHTMLPos;
					// Whitespace after '>' is skipped and not reported as text, so the next text
					// run starts at the first non-space character.
					while (intHTMLPos < intHTMLSize)
					{
						if (Char.IsWhiteSpace(strPageHTML[intHTMLPos]) == false)
							break;
						++intHTMLPos;
					}
					intLastEndPos = intHTMLPos;
					//----------------------------------
					//----------------------------------
					if (bEndTag == false)
					{
					    TagOpen toOpenTag;
						// Tags with a close get a stack object that stays intact until popped; all
						// others share toOpenTagClosed.
						if (TagHTML.HasCloseTag(tidID))
						{
							toOpenTag = this._chtTagStack.CreatePush();
							toOpenTag.UpdateTag(strTagName, tidID, awpPositions);
						}
						else
						{
							toOpenTagClosed.UpdateTag(strTagName, tidID, awpPositions);
							toOpenTag  = toOpenTagClosed;
						}
						yield return toOpenTag;
					}
					else 
					{
						tcCloseTag.UpdateTag(strTagName, tidID, awpPositions);
						// A close tag with no matching open tag is not yielded; this includes
						// every close tag for an ID that HasCloseTag rejects.
						tcCloseTag.OpenTag = (TagOpen)this._chtTagStack.PopUnwind(tidID);
						if (tcCloseTag.OpenTag != null)
							yield return tcCloseTag;
					}
				}
				else
				{
					++intHTMLPos;
				}
			}
			// Text after the last tag is yielded here. A page with no '<' yields its whole text
			// once, and an empty page yields nothing.
			if (intHTMLSize > intLastEndPos)
			{
				awpPositions[0].Offset = intLastEndPos;
				awpPositions[0].Length = (intHTMLSize - intLastEndPos);
				thText.UpdateTag (String.Empty, TagID.None, awpPositions);
				yield return thText;
			}
			this._chtTagStack.AfterParse();
		}
		#endregion
	}
}
