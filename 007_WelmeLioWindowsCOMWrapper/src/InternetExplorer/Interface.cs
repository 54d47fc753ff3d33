/*
 * Declares, as interfaces nested in the class Interface, a typed contract for an HTML document
 * object model: documents, windows, nodes and elements, style objects, style sheets, tables, text
 * and control ranges, and the collections that hold them. None of the members has a body, so the
 * types fix names and signatures only, and all behaviour comes from whatever implements them.
 * Callers move through the model by navigation: HTMLDocument leads to body, documentElement,
 * element collections, selection and parentWindow, and HTMLWindow leads back through document.
 * Every interface except ICommandable extends IDisposable, and ICommandable is shared by
 * HTMLDocument, HTMLTxtRange and HTMLControlRange, so command queries and execCommand look the
 * same on all three. Many members are typed object rather than one of these interfaces, so callers
 * cast results such as item, createElement or childNodes themselves.
 */
using WelmeLio.Windows.COMWrapper.InternetExplorer;
using System;
using System.Collections;
#nullable enable

namespace WelmeLio.Windows.COMWrapper.InternetExplorer {
    /// <summary>
    /// Holds no members of its own and only groups the contracts, so outside code names each one as
    /// Interface.HTMLDocument and so on; references below spell out that full nested path every
    /// time.
    /// </summary>
    public class Interface {
        /// <summary>
        /// Offers indexed access through length and item but does not extend IEnumerable, so
        /// foreach over it does not compile; loop on length instead. Both HTMLDocument.frames and
        /// HTMLWindow.frames return this type.
        /// </summary>
        public interface FramesCollection: IDisposable
        {
            int length { get; }
            /// <summary>
            /// The index parameter and the result are both object, so the compiler accepts any
            /// index value and the caller must cast whatever comes back to the type it expects.
            /// </summary>
            object item(object pvarIndex);
        }
        /// <summary>
        /// Adds anchor members on top of HTMLElement. It declares focus, blur, tabIndex and
        /// accessKey itself but does not extend IHTMLControlElement, so an anchor typed this way
        /// cannot be passed to HTMLControlRange.add.
        /// </summary>
        public interface HTMLAnchorElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            void focus();
            void blur();
            /// <summary>
            /// href and the parts host, hostname, pathname, port, protocol, search and hash are
            /// separate settable strings; nothing in the interface ties them together, so any
            /// effect of setting one on reading another comes from the implementation.
            /// </summary>
            string href { get; set; }
            string target { get; set; }
            string rel { get; set; }
            string rev { get; set; }
            string urn { get; set; }
            string Methods { get; set; }
            string name { get; set; }
            string host { get; set; }
            string hostname { get; set; }
            string pathname { get; set; }
            string port { get; set; }
            string protocol { get; set; }
            string search { get; set; }
            string hash { get; set; }
            /// <summary>
            /// Handler slots such as onblur and onfocus are typed object, so any value compiles on
            /// assignment and no delegate signature is checked.
            /// </summary>
            object onblur { get; set; }
            object onfocus { get; set; }
            string accessKey { get; set; }
            /// <summary>
            /// protocolLong, mimeType and nameProp have getters only, so code that assigns them
            /// does not compile.
            /// </summary>
            string protocolLong { get; }
            string mimeType { get; }
            string nameProp { get; }
            /// <summary>
            /// Typed short, not int, so an int variable needs an explicit cast; in an unchecked
            /// context (short)40000 wraps to 40000 - 65536 = -25536, so range-check values above
            /// 32767 first.
            /// </summary>
            short tabIndex { get; set; }
        }
        /// <summary>
        /// Body contract returned by HTMLDocument.body. It repeats many members that
        /// IHTMLControlElement also declares (focus, blur, tabIndex, accessKey, the client sizes)
        /// without extending it, so a body cannot be added to an HTMLControlRange either.
        /// </summary>
        public interface HTMLBody: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            /// <summary>
            /// From here the on-prefixed properties are handler slots typed object; each accepts
            /// any value at compile time, and reading one gives back an object the caller must
            /// cast.
            /// </summary>
            object onhelp { get; set; }
            object onclick { get; set; }
            object ondblclick { get; set; }
            object onkeydown { get; set; }
            object onkeyup { get; set; }
            object onkeypress { get; set; }
            object onmouseout { get; set; }
            object onmouseover { get; set; }
            object onmousemove { get; set; }
            object onmousedown { get; set; }
            object onmouseup { get; set; }
            object ondragstart { get; set; }
            object onbeforeupdate { get; set; }
            object onafterupdate { get; set; }
            object onerrorupdate { get; set; }
            object onrowexit { get; set; }
            object onrowenter { get; set; }
            object ondatasetchanged { get; set; }
            object ondataavailable { get; set; }
            object ondatasetcomplete { get; set; }
            object onfilterchange { get; set; }
            string scopeName { get; }
            object onlosecapture { get; set; }
            object onscroll { get; set; }
            object ondrag { get; set; }
            object ondragend { get; set; }
            object ondragenter { get; set; }
            object ondragover { get; set; }
            object ondragleave { get; set; }
            object ondrop { get; set; }
            object onbeforecut { get; set; }
            object oncut { get; set; }
            object onbeforecopy { get; set; }
            object oncopy { get; set; }
            object onbeforepaste { get; set; }
            object onpaste { get; set; }
            /// <summary>
            /// Returns HTMLCurrentStyle, whose members are all get-only, while runtimeStyle below
            /// and HTMLElement.style return HTMLStyle, whose members can be set. Read through this
            /// one and write through those.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLCurrentStyle currentStyle { get; }
            object onpropertychange { get; set; }
            short tabIndex { get; set; }
            string accessKey { get; set; }
            object onblur { get; set; }
            object onfocus { get; set; }
            object onresize { get; set; }
            /// <summary>
            /// The four client values are get-only ints; only scrollTop and scrollLeft among the
            /// size and position numbers on this type have setters.
            /// </summary>
            int clientHeight { get; }
            int clientWidth { get; }
            int clientTop { get; }
            int clientLeft { get; }
            /// <summary>
            /// Typed object here, while HTMLDocument, HTMLImgElement, HTMLTable and others declare
            /// readyState as string and readyStateValue below gives an int, so code shared across
            /// types cannot rely on one type for this value.
            /// </summary>
            object readyState { get; }
            /// <summary>
            /// Entry point to HTMLTxtRange; the returned range carries move, findText, pasteHTML,
            /// bookmarks and the ICommandable methods.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTxtRange createTextRange();
            bool dragDrop();
            void normalize();
            /// <summary>
            /// Takes the source as HTMLElement and the flags as object, so any value compiles for
            /// pvarFlags.
            /// </summary>
            void mergeAttributes(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement mergeThis, object pvarFlags);
            void setActive();
            /// <summary>
            /// The event object is passed as object and the outcome comes back as bool.
            /// </summary>
            bool FireEvent(string bstrEventName, object pvarEventObject);
            /// <summary>
            /// Pair each attachEvent with a detachEvent that passes the same event name and the
            /// same pdisp object; attachEvent returns a bool while detachEvent returns nothing.
            /// </summary>
            bool attachEvent(string @event, object pdisp);
            void detachEvent(string @event, object pdisp);
            /// <summary>
            /// Typed object, not HTMLControlRange, so cast the result before calling select, add or
            /// item on it.
            /// </summary>
            object createControlRange();
            void clearAttributes();
            /// <summary>
            /// The position is a plain string, so no set of allowed values is checked at compile
            /// time; the same holds for applyElement, getAdjacentText and replaceAdjacentText
            /// below.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement insertAdjacentElement(string @where, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement insertedElement);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement applyElement(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement apply, string @where);
            string getAdjacentText(string @where);
            string replaceAdjacentText(string @where, string newText);
            /// <summary>
            /// Returns an int cookie; keep it, because removeBehavior takes only that cookie to
            /// identify what it removes.
            /// </summary>
            int addBehavior(string bstrUrl, object pvarFactory);
            bool removeBehavior(int cookie);
            /// <summary>
            /// getClientRects returns an HTMLRectCollection whose item yields object, while
            /// getBoundingClientRect returns a typed HTMLRect directly.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLRectCollection getClientRects();
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLRect getBoundingClientRect();
            /// <summary>
            /// setExpression, getExpression and removeExpression are all keyed by the same propname
            /// string, and getExpression returns object.
            /// </summary>
            void setExpression(string propname, string expression, string language);
            object getExpression(string propname);
            bool removeExpression(string propname);
            void focus();
            void blur();
            void addFilter(object pUnk);
            void removeFilter(object pUnk);
            /// <summary>
            /// Pair setCapture with releaseCapture; the containerCapture flag is the only argument.
            /// </summary>
            void setCapture(bool containerCapture);
            void releaseCapture();
            /// <summary>
            /// Takes int coordinates and returns a string naming a component; doScroll below takes
            /// its component as object instead.
            /// </summary>
            string componentFromPoint(int x, int y);
            void doScroll(object component);
            object onreadystatechange { get; set; }
            object onrowsdelete { get; set; }
            object onrowsinserted { get; set; }
            object oncellchange { get; set; }
            string dir { get; set; }
            int scrollHeight { get; }
            int scrollWidth { get; }
            /// <summary>
            /// scrollTop and scrollLeft can be set, while scrollHeight and scrollWidth above are
            /// get-only.
            /// </summary>
            int scrollTop { get; set; }
            int scrollLeft { get; set; }
            object oncontextmenu { get; set; }
            bool canHaveChildren { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyle runtimeStyle { get; }
            object behaviorUrns { get; }
            string tagUrn { get; set; }
            object onbeforeeditfocus { get; set; }
            int readyStateValue { get; }
            bool isMultiLine { get; }
            bool canHaveHTML { get; }
            object onlayoutcomplete { get; set; }
            object onpage { get; set; }
            bool inflateBlock { get; set; }
            object onbeforedeactivate { get; set; }
            string contentEditable { get; set; }
            bool isContentEditable { get; }
            bool hideFocus { get; set; }
            bool disabled { get; set; }
            bool isDisabled { get; }
            object onmove { get; set; }
            object oncontrolselect { get; set; }
            object onresizestart { get; set; }
            object onresizeend { get; set; }
            object onmovestart { get; set; }
            object onmoveend { get; set; }
            object onmouseenter { get; set; }
            object onmouseleave { get; set; }
            object onactivate { get; set; }
            object ondeactivate { get; set; }
            int glyphMode { get; }
            object onmousewheel { get; set; }
            object onbeforeactivate { get; set; }
            object onfocusin { get; set; }
            object onfocusout { get; set; }
            /// <summary>
            /// uniqueNumber is an int and uniqueID a string; both are get-only.
            /// </summary>
            int uniqueNumber { get; }
            string uniqueID { get; }
            /// <summary>
            /// Typed object, unlike HTMLDocument.body, so getting from a body back to a typed
            /// document needs a cast to HTMLDocument.
            /// </summary>
            object ownerDocument { get; }
            string background { get; set; }
            string bgProperties { get; set; }
            /// <summary>
            /// The four margins are object, while background, bgProperties and scroll are string;
            /// the same goes for the colors bgColor, text, link, vLink and aLink below.
            /// </summary>
            object leftMargin { get; set; }
            object topMargin { get; set; }
            object rightMargin { get; set; }
            object bottomMargin { get; set; }
            bool noWrap { get; set; }
            object bgColor { get; set; }
            object text { get; set; }
            object link { get; set; }
            object vLink { get; set; }
            object aLink { get; set; }
            object onload { get; set; }
            object onunload { get; set; }
            string scroll { get; set; }
            object onselect { get; set; }
            object onbeforeunload { get; set; }
            object onbeforeprint { get; set; }
            object onafterprint { get; set; }
        }
        /// <summary>
        /// Combines IDisposable and ICommandable, so a control range is disposable and accepts the
        /// same command calls as HTMLDocument and HTMLTxtRange.
        /// </summary>
        public interface HTMLControlRange: IDisposable, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.ICommandable
        {
            int length { get; }
            void select();
            /// <summary>
            /// Accepts only IHTMLControlElement, so HTMLBody and HTMLAnchorElement, which do not
            /// extend it, cannot be added through this signature.
            /// </summary>
            void add(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.IHTMLControlElement item);
            /// <summary>
            /// remove and item both take an int index, but item returns plain HTMLElement, so
            /// getting an IHTMLControlElement back needs a cast.
            /// </summary>
            void remove(int index);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement item(int index);
            void scrollIntoView(object varargStart);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement commonParentElement();
        }
        /// <summary>
        /// Every member is get-only, so this type serves reading only; write through HTMLStyle.
        /// </summary>
        public interface HTMLCurrentStyle: IDisposable
        {
            string position { get; }
            string styleFloat { get; }
            object color { get; }
            object backgroundColor { get; }
            string fontFamily { get; }
            string fontStyle { get; }
            string fontVariant { get; }
            /// <summary>
            /// fontWeight is object here but string on HTMLStyle and HTMLRuleStyle, so copying it
            /// across needs a conversion, not a plain assignment.
            /// </summary>
            object fontWeight { get; }
            object fontSize { get; }
            string backgroundImage { get; }
            object backgroundPositionX { get; }
            object backgroundPositionY { get; }
            string backgroundRepeat { get; }
            object borderLeftColor { get; }
            object borderTopColor { get; }
            object borderRightColor { get; }
            object borderBottomColor { get; }
            string borderTopStyle { get; }
            string borderRightStyle { get; }
            string borderBottomStyle { get; }
            string borderLeftStyle { get; }
            object borderTopWidth { get; }
            object borderRightWidth { get; }
            object borderBottomWidth { get; }
            object borderLeftWidth { get; }
            object left { get; }
            object top { get; }
            object width { get; }
            object height { get; }
            object paddingLeft { get; }
            object paddingTop { get; }
            object paddingRight { get; }
            object paddingBottom { get; }
            string textAlign { get; }
            string textDecoration { get; }
            string display { get; }
            string visibility { get; }
            object zIndex { get; }
            object letterSpacing { get; }
            object lineHeight { get; }
            object textIndent { get; }
            object verticalAlign { get; }
            string backgroundAttachment { get; }
            object marginTop { get; }
            object marginRight { get; }
            object marginBottom { get; }
            object marginLeft { get; }
            string clear { get; }
            string listStyleType { get; }
            string listStylePosition { get; }
            string listStyleImage { get; }
            /// <summary>
            /// Four separate clip values typed object, whereas HTMLStyle and HTMLRuleStyle expose
            /// one clip string.
            /// </summary>
            object clipTop { get; }
            object clipRight { get; }
            object clipBottom { get; }
            object clipLeft { get; }
            string overflow { get; }
            string pageBreakBefore { get; }
            string pageBreakAfter { get; }
            string cursor { get; }
            string tableLayout { get; }
            string borderCollapse { get; }
            string direction { get; }
            string behavior { get; }
            string unicodeBidi { get; }
            object right { get; }
            object bottom { get; }
            string imeMode { get; }
            string rubyAlign { get; }
            string rubyPosition { get; }
            string rubyOverhang { get; }
            string textAutospace { get; }
            string lineBreak { get; }
            string wordBreak { get; }
            string textJustify { get; }
            string textJustifyTrim { get; }
            object textKashida { get; }
            string blockDirection { get; }
            object layoutGridChar { get; }
            object layoutGridLine { get; }
            string layoutGridMode { get; }
            string layoutGridType { get; }
            string borderStyle { get; }
            string borderColor { get; }
            string borderWidth { get; }
            string padding { get; }
            string margin { get; }
            string accelerator { get; }
            string overflowX { get; }
            string overflowY { get; }
            string textTransform { get; }
            /// <summary>
            /// The flags argument is an int passed through unchanged; no value for it is fixed by
            /// this interface.
            /// </summary>
            object getAttribute(string strAttributeName, int lFlags);
        }
        /// <summary>
        /// Base of the element hierarchy: HTMLElement extends this, so every element type below
        /// that extends HTMLElement also has these tree members. The table row, cell, section and
        /// column types do not extend it.
        /// </summary>
        public interface HTMLDOMNode: IDisposable
        {
            /// <summary>
            /// nodeType is a bare int with no enum, so callers compare against numbers themselves.
            /// </summary>
            int nodeType { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode parentNode { get; }
            /// <summary>
            /// childNodes and attributes are object rather than a collection type, so they cannot
            /// be iterated or indexed without a cast.
            /// </summary>
            object childNodes { get; }
            object attributes { get; }
            string nodeName { get; }
            object nodeValue { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode firstChild { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode lastChild { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode previousSibling { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode nextSibling { get; }
            bool hasChildNodes();
            /// <summary>
            /// refChild is object, not HTMLDOMNode, so the compiler accepts any value for it, while
            /// newChild must be a node.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode insertBefore(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode newChild, object refChild);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode removeChild(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode oldChild);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode replaceChild(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode newChild, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode oldChild);
            /// <summary>
            /// cloneNode and removeNode take a bool fDeep to choose between deep and shallow.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode cloneNode(bool fDeep);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode removeNode(bool fDeep);
            /// <summary>
            /// swapNode and replaceNode act on the node itself, whereas replaceChild and
            /// removeChild above act on the parent.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode swapNode(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode otherNode);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode replaceNode(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode replacement);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode appendChild(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode newChild);
        }
        /// <summary>
        /// Root of navigation: body, documentElement, all and the typed collections lead down,
        /// parentWindow leads to the window, and ICommandable adds commands at document level.
        /// </summary>
        public interface HTMLDocument: IDisposable, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.ICommandable
        {
            /// <summary>
            /// Takes an href string and an int position and returns a typed HTMLStyleSheet, the
            /// same type styleSheets holds.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement documentElement { get; }
            object Script { get; }
            /// <summary>
            /// Typed HTMLElementCollection, while HTMLElement.all is object, so only the document
            /// version can be used without a cast.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection all { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLBody body { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement activeElement { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement elementFromPoint(int x, int y);
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection images { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection applets { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection links { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection forms { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection anchors { get; }
            string title { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection scripts { get; }
            /// <summary>
            /// designMode and readyState are strings, with no allowed values fixed by the
            /// interface.
            /// </summary>
            string designMode { get; set; }
            /// <summary>
            /// selection is typed, but HTMLSelectionObject.createRange returns object, so a cast is
            /// needed before using the range.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLSelectionObject selection { get; }
            string readyState { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.FramesCollection frames { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection embeds { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection plugins { get; }
            /// <summary>
            /// write and writeln take an object array, so a single string must be wrapped, for
            /// example new object[] { "x" }.
            /// </summary>
            void write(object[] psarray);
            void writeln(object[] psarray);
            object open(string url, object name, object features, object replace);
            void close();
            void clear();
            /// <summary>
            /// Returns object, so cast to HTMLElement or to a more specific interface before using
            /// it.
            /// </summary>
            object createElement(string eTag);
            object alinkColor { get; set; }
            object bgColor { get; set; }
            object fgColor { get; set; }
            object linkColor { get; set; }
            object vlinkColor { get; set; }
            string referrer { get; }
            /// <summary>
            /// HTMLLocation here and HTMLWindow.location share one type.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLLocation location { get; }
            string lastModified { get; }
            string url { get; set; }
            string domain { get; set; }
            /// <summary>
            /// cookie, domain, url and the charsets are plain settable strings; the file dates and
            /// sizes below are get-only strings, not numbers or dates.
            /// </summary>
            string cookie { get; set; }
            bool expando { get; set; }
            string charset { get; set; }
            string defaultCharset { get; set; }
            string mimeType { get; }
            string fileSize { get; }
            string fileCreatedDate { get; }
            string fileModifiedDate { get; }
            string fileUpdatedDate { get; }
            string security { get; }
            string protocol { get; }
            string nameProp { get; }
            /// <summary>
            /// Together with HTMLWindow.document this closes a loop: document to window and back
            /// again.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLWindow parentWindow { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheetsCollection styleSheets { get; }
        }
        /// <summary>
        /// Shared contract for the element types; HTMLAnchorElement, HTMLBody, HTMLImgElement, the
        /// table types that extend it and others inherit these members and, through HTMLDOMNode,
        /// the tree members.
        /// </summary>
        public interface HTMLElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDOMNode, IDisposable
        {
            string className { get; set; }
            string id { get; set; }
            string tagName { get; }
            /// <summary>
            /// parentElement returns HTMLElement, while parentNode on the base returns HTMLDOMNode;
            /// choose by the type needed.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement parentElement { get; }
            /// <summary>
            /// style returns writable HTMLStyle; HTMLBody.currentStyle returns the get-only
            /// HTMLCurrentStyle.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyle style { get; }
            /// <summary>
            /// Typed object, so reaching a typed HTMLDocument from an element needs a cast.
            /// </summary>
            object document { get; }
            string title { get; set; }
            string language { get; set; }
            object onselectstart { get; set; }
            int sourceIndex { get; }
            object recordNumber { get; }
            string lang { get; set; }
            /// <summary>
            /// The four offset values are get-only ints, and offsetParent gives the element they
            /// are measured against as HTMLElement.
            /// </summary>
            int offsetLeft { get; }
            int offsetTop { get; }
            int offsetWidth { get; }
            int offsetHeight { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement offsetParent { get; }
            /// <summary>
            /// The inner and outer HTML and text properties are all settable strings.
            /// </summary>
            string innerHTML { get; set; }
            string innerText { get; set; }
            string outerHTML { get; set; }
            string outerText { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement parentTextEdit { get; }
            bool isTextEdit { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLFiltersCollection filters { get; }
            /// <summary>
            /// Returns a typed HTMLElementCollection for the tag string passed in.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection getElementsByTagName(string v);
            void scrollIntoView(object varargStart);
            bool contains(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement pChild);
            void insertAdjacentHTML(string @where, string html);
            void insertAdjacentText(string @where, string text);
            void click();
            /// <summary>
            /// children and all are object here, unlike HTMLDocument.all, so cast before indexing.
            /// </summary>
            object children { get; }
            object all { get; }
            /// <summary>
            /// setAttribute, getAttribute and removeAttribute share the name-plus-int-flags shape;
            /// the value goes in and comes out as object, and removeAttribute reports a bool.
            /// </summary>
            void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
            object getAttribute(string strAttributeName, int lFlags);
            bool removeAttribute(string strAttributeName, int lFlags);
        }
        /// <summary>
        /// Extends the non-generic IEnumerable, so foreach yields object and each item needs a
        /// cast, for example foreach (object o in c) { var e = (HTMLElement)o; }.
        /// </summary>
        public interface HTMLElementCollection: IDisposable, IEnumerable
        {
            /// <summary>
            /// length has a setter here, unlike the length of every other collection type in this
            /// file.
            /// </summary>
            int length { get; set; }
            /// <summary>
            /// Takes two object arguments, a name and an index, and returns object.
            /// </summary>
            object item(object name, object index);
            /// <summary>
            /// Returns object, not HTMLElementCollection, so cast before using the filtered result.
            /// </summary>
            object tags(object tagName);
        }
        /// <summary>
        /// Reached through HTMLWindow.@event; the element properties are typed HTMLElement and the
        /// coordinates are ints.
        /// </summary>
        public interface HTMLEventObj: IDisposable
        {
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement srcElement { get; }
            bool altKey { get; }
            bool ctrlKey { get; }
            bool shiftKey { get; }
            /// <summary>
            /// returnValue and cancelBubble are the only settable members besides keyCode;
            /// returnValue is object and cancelBubble bool.
            /// </summary>
            object returnValue { get; set; }
            bool cancelBubble { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement fromElement { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement toElement { get; }
            /// <summary>
            /// keyCode has a setter, while the modifier flags altKey, ctrlKey and shiftKey are
            /// get-only.
            /// </summary>
            int keyCode { get; set; }
            int button { get; }
            string type { get; }
            string qualifier { get; }
            int reason { get; }
            /// <summary>
            /// Six pairs of int coordinates: x/y, client, offset and screen; the interface does not
            /// state how they relate.
            /// </summary>
            int x { get; }
            int y { get; }
            int clientX { get; }
            int clientY { get; }
            int offsetX { get; }
            int offsetY { get; }
            int screenX { get; }
            int screenY { get; }
            object srcFilter { get; }
        }
        /// <summary>
        /// Enumerable without generics, and item takes an int here while the other collections take
        /// object.
        /// </summary>
        public interface HTMLFiltersCollection: IDisposable, IEnumerable
        {
            int length { get; }
            object item(int pvarIndex);
        }
        /// <summary>
        /// color and size are object while face is a string.
        /// </summary>
        public interface HTMLFontElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            object color { get; set; }
            string face { get; set; }
            object size { get; set; }
        }
        /// <summary>
        /// align is a string and noShade a bool; color, width and size are object.
        /// </summary>
        public interface HTMLHRElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            string align { get; set; }
            object color { get; set; }
            bool noShade { get; set; }
            object width { get; set; }
            object size { get; set; }
        }
        /// <summary>
        /// Image contract; width and height below are int, unlike the object width and height on
        /// tables, rows and HR elements.
        /// </summary>
        public interface HTMLImgElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            bool isMap { get; set; }
            string useMap { get; set; }
            string mimeType { get; }
            string fileSize { get; }
            string fileCreatedDate { get; }
            string fileModifiedDate { get; }
            string fileUpdatedDate { get; }
            string protocol { get; }
            string href { get; }
            string nameProp { get; }
            object border { get; set; }
            int vspace { get; set; }
            int hspace { get; set; }
            string alt { get; set; }
            string src { get; set; }
            string lowsrc { get; set; }
            string vrml { get; set; }
            string dynsrc { get; set; }
            string readyState { get; }
            bool complete { get; }
            object loop { get; set; }
            string align { get; set; }
            string name { get; set; }
            /// <summary>
            /// int width and height assign directly, with no string or unit form.
            /// </summary>
            int width { get; set; }
            int height { get; set; }
            string Start { get; set; }
        }
        /// <summary>
        /// Every URL part has a setter, plus reload, replace and assign, so navigation can go
        /// either through a setter or through one of the methods.
        /// </summary>
        public interface HTMLLocation: IDisposable
        {
            string href { get; set; }
            string protocol { get; set; }
            string host { get; set; }
            string hostname { get; set; }
            string port { get; set; }
            string pathname { get; set; }
            string search { get; set; }
            string hash { get; set; }
            /// <summary>
            /// reload takes one bool flag; replace and assign each take a single string.
            /// </summary>
            void reload(bool flag);
            void replace(string bstr);
            void assign(string bstr);
        }
        /// <summary>
        /// All four edges are settable ints.
        /// </summary>
        public interface HTMLRect: IDisposable
        {
            int left { get; set; }
            int top { get; set; }
            int right { get; set; }
            int bottom { get; set; }
        }
        /// <summary>
        /// Extends IEnumerable, but item returns object, so cast each result to HTMLRect.
        /// </summary>
        public interface HTMLRectCollection: IDisposable, IEnumerable
        {
            int length { get; }
            object item(object pvarIndex);
        }
        /// <summary>
        /// Matches HTMLStyle member for member except the pixel and pos properties; it is what
        /// HTMLStyleSheetRule.style returns.
        /// </summary>
        public interface HTMLRuleStyle: IDisposable
        {
            string fontFamily { get; set; }
            string fontStyle { get; set; }
            string fontVariant { get; set; }
            string fontWeight { get; set; }
            object fontSize { get; set; }
            string font { get; set; }
            object color { get; set; }
            string background { get; set; }
            object backgroundColor { get; set; }
            string backgroundImage { get; set; }
            string backgroundRepeat { get; set; }
            string backgroundAttachment { get; set; }
            string backgroundPosition { get; set; }
            object backgroundPositionX { get; set; }
            object backgroundPositionY { get; set; }
            object wordSpacing { get; set; }
            object letterSpacing { get; set; }
            string textDecoration { get; set; }
            /// <summary>
            /// The five textDecoration bools sit beside the textDecoration string; the interface
            /// does not say how the two forms relate.
            /// </summary>
            bool textDecorationNone { get; set; }
            bool textDecorationUnderline { get; set; }
            bool textDecorationOverline { get; set; }
            bool textDecorationLineThrough { get; set; }
            bool textDecorationBlink { get; set; }
            object verticalAlign { get; set; }
            string textTransform { get; set; }
            string textAlign { get; set; }
            object textIndent { get; set; }
            object lineHeight { get; set; }
            object marginTop { get; set; }
            object marginRight { get; set; }
            object marginBottom { get; set; }
            object marginLeft { get; set; }
            string margin { get; set; }
            object paddingTop { get; set; }
            object paddingRight { get; set; }
            object paddingBottom { get; set; }
            object paddingLeft { get; set; }
            string padding { get; set; }
            string border { get; set; }
            string borderTop { get; set; }
            string borderRight { get; set; }
            string borderBottom { get; set; }
            string borderLeft { get; set; }
            string borderColor { get; set; }
            object borderTopColor { get; set; }
            object borderRightColor { get; set; }
            object borderBottomColor { get; set; }
            object borderLeftColor { get; set; }
            string borderWidth { get; set; }
            object borderTopWidth { get; set; }
            object borderRightWidth { get; set; }
            object borderBottomWidth { get; set; }
            object borderLeftWidth { get; set; }
            string borderStyle { get; set; }
            string borderTopStyle { get; set; }
            string borderRightStyle { get; set; }
            string borderBottomStyle { get; set; }
            string borderLeftStyle { get; set; }
            object width { get; set; }
            object height { get; set; }
            string styleFloat { get; set; }
            string clear { get; set; }
            string display { get; set; }
            string visibility { get; set; }
            string listStyleType { get; set; }
            string listStylePosition { get; set; }
            string listStyleImage { get; set; }
            string listStyle { get; set; }
            string whiteSpace { get; set; }
            object top { get; set; }
            object left { get; set; }
            /// <summary>
            /// position is get-only here, as on HTMLStyle, while top, left and zIndex can be set.
            /// </summary>
            string position { get; }
            object zIndex { get; set; }
            string overflow { get; set; }
            string pageBreakBefore { get; set; }
            string pageBreakAfter { get; set; }
            string cssText { get; set; }
            string cursor { get; set; }
            string clip { get; set; }
            string filter { get; set; }
            void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
            object getAttribute(string strAttributeName, int lFlags);
            bool removeAttribute(string strAttributeName, int lFlags);
        }
        /// <summary>
        /// Script element; text, src and type are settable strings and readyState is get-only.
        /// </summary>
        public interface HTMLScriptElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            string src { get; set; }
            string htmlFor { get; set; }
            /// <summary>
            /// The @ prefix is needed because event is a C# keyword; callers write script.@event as
            /// well.
            /// </summary>
            string @event { get; set; }
            string text { get; set; }
            bool defer { get; set; }
            string readyState { get; }
            string type { get; set; }
        }
        /// <summary>
        /// createRange returns object, and empty and clear both return nothing.
        /// </summary>
        public interface HTMLSelectionObject: IDisposable
        {
            string type { get; }
            object createRange();
            void empty();
            void clear();
        }
        /// <summary>
        /// Adds only align on top of HTMLElement.
        /// </summary>
        public interface HTMLSpanFlow: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            string align { get; set; }
        }
        /// <summary>
        /// Writable inline style, returned by HTMLElement.style and HTMLBody.runtimeStyle; it adds
        /// pixel and pos members that HTMLRuleStyle lacks.
        /// </summary>
        public interface HTMLStyle: IDisposable
        {
            string fontFamily { get; set; }
            string fontStyle { get; set; }
            string fontVariant { get; set; }
            string fontWeight { get; set; }
            object fontSize { get; set; }
            string font { get; set; }
            object color { get; set; }
            string background { get; set; }
            object backgroundColor { get; set; }
            string backgroundImage { get; set; }
            string backgroundRepeat { get; set; }
            string backgroundAttachment { get; set; }
            string backgroundPosition { get; set; }
            object backgroundPositionX { get; set; }
            object backgroundPositionY { get; set; }
            object wordSpacing { get; set; }
            object letterSpacing { get; set; }
            string textDecoration { get; set; }
            bool textDecorationNone { get; set; }
            bool textDecorationUnderline { get; set; }
            bool textDecorationOverline { get; set; }
            bool textDecorationLineThrough { get; set; }
            bool textDecorationBlink { get; set; }
            object verticalAlign { get; set; }
            string textTransform { get; set; }
            string textAlign { get; set; }
            object textIndent { get; set; }
            object lineHeight { get; set; }
            object marginTop { get; set; }
            object marginRight { get; set; }
            object marginBottom { get; set; }
            object marginLeft { get; set; }
            string margin { get; set; }
            object paddingTop { get; set; }
            object paddingRight { get; set; }
            object paddingBottom { get; set; }
            object paddingLeft { get; set; }
            string padding { get; set; }
            string border { get; set; }
            string borderTop { get; set; }
            string borderRight { get; set; }
            string borderBottom { get; set; }
            string borderLeft { get; set; }
            string borderColor { get; set; }
            object borderTopColor { get; set; }
            object borderRightColor { get; set; }
            object borderBottomColor { get; set; }
            object borderLeftColor { get; set; }
            string borderWidth { get; set; }
            object borderTopWidth { get; set; }
            object borderRightWidth { get; set; }
            object borderBottomWidth { get; set; }
            object borderLeftWidth { get; set; }
            string borderStyle { get; set; }
            string borderTopStyle { get; set; }
            string borderRightStyle { get; set; }
            string borderBottomStyle { get; set; }
            string borderLeftStyle { get; set; }
            object width { get; set; }
            object height { get; set; }
            string styleFloat { get; set; }
            string clear { get; set; }
            string display { get; set; }
            string visibility { get; set; }
            string listStyleType { get; set; }
            string listStylePosition { get; set; }
            string listStyleImage { get; set; }
            string listStyle { get; set; }
            string whiteSpace { get; set; }
            object top { get; set; }
            object left { get; set; }
            string position { get; }
            object zIndex { get; set; }
            string overflow { get; set; }
            string pageBreakBefore { get; set; }
            string pageBreakAfter { get; set; }
            string cssText { get; set; }
            /// <summary>
            /// The pixel properties are int while the pos properties below are float, so writing
            /// 12.5f to posWidth keeps the fraction, but an int pixelWidth cannot take 12.5 without
            /// a cast that truncates it to 12.
            /// </summary>
            int pixelTop { get; set; }
            int pixelLeft { get; set; }
            int pixelWidth { get; set; }
            int pixelHeight { get; set; }
            float posTop { get; set; }
            float posLeft { get; set; }
            float posWidth { get; set; }
            float posHeight { get; set; }
            string cursor { get; set; }
            string clip { get; set; }
            string filter { get; set; }
            void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
            object getAttribute(string strAttributeName, int lFlags);
            bool removeAttribute(string strAttributeName, int lFlags);
        }
        /// <summary>
        /// styleSheet returns a typed HTMLStyleSheet, the same type that
        /// HTMLDocument.createStyleSheet returns.
        /// </summary>
        public interface HTMLStyleElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            string type { get; set; }
            string readyState { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheet styleSheet { get; }
            bool disabled { get; set; }
            string media { get; set; }
        }
        /// <summary>
        /// Parent sheets and imports are typed, and rules returns a typed rules collection.
        /// </summary>
        public interface HTMLStyleSheet: IDisposable
        {
            string title { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheet parentStyleSheet { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement owningElement { get; }
            bool disabled { get; set; }
            bool readOnly { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheetsCollection imports { get; }
            string href { get; set; }
            string type { get; }
            string id { get; }
            string media { get; set; }
            string cssText { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheetRulesCollection rules { get; }
            /// <summary>
            /// addImport and addRule return an int, and removeImport and removeRule take an int
            /// index; both adders also take an int lIndex for the position.
            /// </summary>
            int addImport(string bstrUrl, int lIndex);
            int addRule(string bstrSelector, string bstrStyle, int lIndex);
            void removeImport(int lIndex);
            void removeRule(int lIndex);
        }
        /// <summary>
        /// style returns HTMLRuleStyle, not HTMLStyle, so the pixel and pos members are missing
        /// here.
        /// </summary>
        public interface HTMLStyleSheetRule: IDisposable
        {
            string selectorText { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLRuleStyle style { get; }
            bool readOnly { get; }
        }
        /// <summary>
        /// Not enumerable; loop on length and call item, which already returns typed
        /// HTMLStyleSheetRule.
        /// </summary>
        public interface HTMLStyleSheetRulesCollection: IDisposable
        {
            int length { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLStyleSheetRule item(int index);
        }
        /// <summary>
        /// Enumerable, but both foreach and item yield object, so cast each one to HTMLStyleSheet.
        /// </summary>
        public interface HTMLStyleSheetsCollection: IDisposable, IEnumerable
        {
            int length { get; }
            object item(object pvarIndex);
        }
        /// <summary>
        /// Table contract; tHead, tFoot and caption are typed, while rows and tBodies are element
        /// collections.
        /// </summary>
        public interface HTMLTable: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            int cols { get; set; }
            object border { get; set; }
            string frame { get; set; }
            string rules { get; set; }
            object cellSpacing { get; set; }
            object cellPadding { get; set; }
            string background { get; set; }
            object bgColor { get; set; }
            object borderColor { get; set; }
            object borderColorLight { get; set; }
            object borderColorDark { get; set; }
            string align { get; set; }
            /// <summary>
            /// rows returns HTMLElementCollection, so each row comes out as object and must be cast
            /// to HTMLTableRow.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection rows { get; }
            object width { get; set; }
            object height { get; set; }
            int dataPageSize { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTableSection tHead { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTableSection tFoot { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection tBodies { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTableCaption caption { get; }
            string readyState { get; }
            object onreadystatechange { get; set; }
            /// <summary>
            /// createTHead and createTFoot return object although tHead and tFoot are typed
            /// HTMLTableSection; createCaption is typed.
            /// </summary>
            object createTHead();
            void deleteTHead();
            object createTFoot();
            void deleteTFoot();
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTableCaption createCaption();
            void deleteCaption();
            /// <summary>
            /// insertRow here returns a typed HTMLTableRow, unlike HTMLTableSection.insertRow,
            /// which returns object.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTableRow insertRow(int index);
            void deleteRow(int index);
            void refresh();
            /// <summary>
            /// nextPage and previousPage take no arguments and sit next to the int dataPageSize.
            /// </summary>
            void nextPage();
            void previousPage();
        }
        /// <summary>
        /// Adds align and vAlign strings on top of HTMLElement.
        /// </summary>
        public interface HTMLTableCaption: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            string align { get; set; }
            string vAlign { get; set; }
        }
        /// <summary>
        /// Does not extend HTMLElement, so a cell typed this way has no innerText, style or tree
        /// members without a cast.
        /// </summary>
        public interface HTMLTableCell: IDisposable
        {
            int rowSpan { get; set; }
            int colSpan { get; set; }
            string align { get; set; }
            string vAlign { get; set; }
            object bgColor { get; set; }
            bool noWrap { get; set; }
            string background { get; set; }
            object borderColor { get; set; }
            object borderColorLight { get; set; }
            object borderColorDark { get; set; }
            object width { get; set; }
            object height { get; set; }
            /// <summary>
            /// cellIndex is get-only; rowSpan and colSpan above are settable ints.
            /// </summary>
            int cellIndex { get; }
        }
        /// <summary>
        /// Column contract with a settable int span; like the cell, it does not extend HTMLElement.
        /// </summary>
        public interface HTMLTableColumn: IDisposable
        {
            int span { get; set; }
            object width { get; set; }
            string align { get; set; }
            string vAlign { get; set; }
        }
        /// <summary>
        /// Row contract; also not an HTMLElement, so text and style need a cast.
        /// </summary>
        public interface HTMLTableRow: IDisposable
        {
            string align { get; set; }
            string vAlign { get; set; }
            object bgColor { get; set; }
            object borderColor { get; set; }
            object borderColorLight { get; set; }
            object borderColorDark { get; set; }
            /// <summary>
            /// rowIndex and sectionRowIndex are separate get-only ints, so a row has two indices.
            /// </summary>
            int rowIndex { get; }
            int sectionRowIndex { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection cells { get; }
            /// <summary>
            /// insertCell returns a typed cell and deleteCell takes an int index.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTableCell insertCell(int index);
            void deleteCell(int index);
        }
        /// <summary>
        /// Returned by HTMLTable.tHead and tFoot; insertRow below returns object, not HTMLTableRow.
        /// </summary>
        public interface HTMLTableSection: IDisposable
        {
            string align { get; set; }
            string vAlign { get; set; }
            object bgColor { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElementCollection rows { get; }
            object insertRow(int index);
            void deleteRow(int index);
        }
        /// <summary>
        /// Text range contract, created by HTMLBody.createTextRange; it also carries the
        /// ICommandable methods.
        /// </summary>
        public interface HTMLTxtRange: IDisposable, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.ICommandable
        {
            string htmlText { get; }
            string text { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement parentElement();
            /// <summary>
            /// duplicate returns a new HTMLTxtRange, so a range can be copied before move or
            /// collapse changes it.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTxtRange duplicate();
            bool inRange(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTxtRange range);
            bool isEqual(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTxtRange range);
            void scrollIntoView(bool fStart);
            /// <summary>
            /// collapse takes a bool Start, and expand takes a unit string and returns a bool.
            /// </summary>
            void collapse(bool Start);
            bool expand(string Unit);
            /// <summary>
            /// move, moveStart and moveEnd take a unit string and an int Count and return an int.
            /// </summary>
            int move(string Unit, int Count);
            int moveStart(string Unit, int Count);
            int moveEnd(string Unit, int Count);
            void select();
            void pasteHTML(string html);
            void moveToElementText(WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement element);
            /// <summary>
            /// setEndPoint and compareEndPoints take a how string and a second range;
            /// compareEndPoints returns an int.
            /// </summary>
            void setEndPoint(string how, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTxtRange SourceRange);
            int compareEndPoints(string how, WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLTxtRange SourceRange);
            /// <summary>
            /// findText takes the search string, an int Count and int Flags, and returns a bool.
            /// </summary>
            bool findText(string String, int Count, int Flags);
            void moveToPoint(int x, int y);
            /// <summary>
            /// getBookmark returns a string that moveToBookmark takes back, reporting a bool.
            /// </summary>
            string getBookmark();
            bool moveToBookmark(string Bookmark);
        }
        /// <summary>
        /// Window contract; document, location, frames and the parent, self, top and window links
        /// are typed.
        /// </summary>
        public interface HTMLWindow: IDisposable
        {
            int length { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.FramesCollection frames { get; }
            string defaultStatus { get; set; }
            string status { get; set; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLLocation location { get; }
            object opener { get; set; }
            string name { get; set; }
            /// <summary>
            /// parent, self, top and window all return HTMLWindow, so one can walk from window to
            /// window without casts.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLWindow parent { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLWindow self { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLWindow top { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLWindow window { get; }
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLDocument document { get; }
            /// <summary>
            /// Escaped with @ because event is a keyword; it returns HTMLEventObj.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLEventObj @event { get; }
            /// <summary>
            /// _newEnum is object and HTMLWindow does not extend IEnumerable, so foreach over a
            /// window does not compile.
            /// </summary>
            object _newEnum { get; }
            object showModalDialog(string dialog, object varArgIn, object varOptions);
            void showHelp(string helpURL, object helpArg, string features);
            void focus();
            void blur();
            void scroll(int x, int y);
            /// <summary>
            /// setInterval returns an int timerID that clearInterval takes; setTimeout and
            /// clearTimeout below follow the same pattern.
            /// </summary>
            int setInterval(string expression, int msec, object language);
            void clearInterval(int timerID);
            /// <summary>
            /// Takes code and language strings and returns object.
            /// </summary>
            object execScript(string code, string language);
            void scrollBy(int x, int y);
            void scrollTo(int x, int y);
            void moveTo(int x, int y);
            void moveBy(int x, int y);
            void resizeTo(int x, int y);
            void resizeBy(int x, int y);
            object item(object pvarIndex);
            /// <summary>
            /// msec is an int, so the largest delay that fits is int.MaxValue, 2147483647.
            /// </summary>
            int setTimeout(string expression, int msec, object language);
            void clearTimeout(int timerID);
            /// <summary>
            /// confirm returns a bool, while prompt returns object.
            /// </summary>
            void alert(string message);
            bool confirm(string message);
            object prompt(string message, string defstr);
            void close();
            /// <summary>
            /// Returns a typed HTMLWindow, unlike HTMLDocument.open, which returns object.
            /// </summary>
            WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLWindow open(string url, string name, string features, bool replace);
            bool closed { get; }
            object offscreenBuffering { get; set; }
            void navigate(string url);
            object external { get; }
        }
        /// <summary>
        /// The only interface here that does not extend IDisposable; HTMLDocument, HTMLTxtRange and
        /// HTMLControlRange all extend it.
        /// </summary>
        public interface ICommandable
        {
            /// <summary>
            /// The query methods each take a command id string, so they can be used before
            /// execCommand.
            /// </summary>
            bool queryCommandSupported(string cmdID);
            bool queryCommandEnabled(string cmdID);
            bool queryCommandState(string cmdID);
            bool queryCommandIndeterm(string cmdID);
            string queryCommandText(string cmdID);
            object queryCommandValue(string cmdID);
            /// <summary>
            /// Takes the id, a bool showUI and an object value, and returns a bool.
            /// </summary>
            bool execCommand(string cmdID, bool showUI, object value);
            bool execCommandShowHelp(string cmdID);
        }
        /// <summary>
        /// Control contract taken by HTMLControlRange.add; types that repeat these members without
        /// extending it cannot be passed there.
        /// </summary>
        public interface IHTMLControlElement: WelmeLio.Windows.COMWrapper.InternetExplorer.Interface.HTMLElement, IDisposable
        {
            short tabIndex { get; set; }
            string accessKey { get; set; }
            void focus();
            void blur();
            void addFilter(object pUnk);
            void removeFilter(object pUnk);
            int clientHeight { get; }
            int clientWidth { get; }
            int clientTop { get; }
            int clientLeft { get; }
        }
    }
}
