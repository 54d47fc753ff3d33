/*
 * Builds an object graph from XML parse events, keeping a stack of frames that mirrors the open
 * elements. Each opening tag is bound to a kind (simple value, object, collection, dictionary,
 * entry or reference) by looking at the parent frame, the member of the same name and the element
 * name resolved as a type. Closing a frame finishes its value and hands it to the parent. Every
 * reference object read is numbered in first-seen order, so a `ref` attribute can point back to
 * it. An optional branch handler can take over a single element, or capture a whole subtree whose
 * markup is then decoded by a nested reader that shares the same numbering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.Text.Format.XML;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Accessor.Common;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.Shared.Helper;
using WelmeLio.Core.Text.SerialObject.Shared.Interface;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Reader
{
    internal class ObjectReader:IXMLProcessor
    {
        /// <summary>
        /// How a frame's value is built on close and how it is handed to its parent. None is the
        /// default for elements bound to nothing, and Apply ignores such frames.
        /// </summary>
        private enum FrameKind
        {
            None,
            Value,
            Object,
            Collection,
            Dictionary,
            Entry,
            Reference
        }
        
        /// <summary>
        /// State of one open element. Only the fields that suit its Kind are filled in.
        /// </summary>
        private class ReadFrame
        {
            public string Name;
            public FrameKind Kind;

            public Type Expected;
            public TypeMeta Declared;
            /// <summary>
            /// For collections and entries this holds the item or entry-value type, and for entries
            /// KeyType holds the key type. Both are copied from the dictionary frame.
            /// </summary>
            public TypeMeta ItemType;
            public TypeMeta KeyType;

            /// <summary>
            /// The object, collection or parsed value the frame stands for. Key and EntryValue
            /// gather the two children of a dictionary entry until the entry closes.
            /// </summary>
            public object Value;
            public object Key;
            public object EntryValue;
            /// <summary>
            /// Member of the parent object that receives Value when the frame closes. Null means
            /// nothing is assigned.
            /// </summary>
            public IValueAccessor Member;
            public IContainerAccessor Container;

            public Dictionary<string, string> Attributes;
            /// <summary>
            /// Text content gathered for the element. Only FinishValue reads it.
            /// </summary>
            public StringBuilder Text;

            public bool FillsParent; // value type derived from the member name
            public bool IsRoot;
        }

        private readonly ObjectAccessorCache _cache;
        private readonly ITypeResolver _resolver;
        private readonly Type _expected;
        private readonly object _existing;
        private readonly WelmeLio.Core.Text.SerialObject.SerialXML.Interface.IXmlBranch _branch;
        /// <summary>
        /// True only for the public constructor. A nested replay reader shares its creator's maps
        /// and must not clear them in OnBegin.
        /// </summary>
        private readonly bool                                                            _ownMaps;

        private readonly Stack<ReadFrame> _stack = new Stack<ReadFrame>();

        /// <summary>
        /// Reference identity numbering: _order maps each object to a 1-based id in first-seen
        /// order, and _byId is the reverse. The reference comparer gives two equal but distinct
        /// objects separate ids.
        /// </summary>
        private readonly Dictionary<object, int>  _order;
        private readonly Dictionary<int, object> _byId;

        // Non null while a handler owned branch is being captured.
        private BranchCapture _capture;

        // Depth of the element content skipped after a handler supplied the object for it.
        private int _skip;

        private object _result;
        /// <summary>
        /// Only the first frame that closes at the top level supplies Result. A second top-level
        /// element read later does not replace it.
        /// </summary>
        private bool   _haveResult;
        
        public object Result => _result;


        public ObjectReader(ObjectAccessorCache cache,
            ITypeResolver resolver,
            Type expected,
            object existing,
            WelmeLio.Core.Text.SerialObject.SerialXML.Interface.IXmlBranch branch)
        {
            _cache    = cache;
            _resolver = resolver;
            _expected = expected;
            _existing = existing;
            _branch   = branch;

            _ownMaps = true;
            _order   = new Dictionary<object, int>(ReferenceComparer<object>.Default);
            _byId    = new Dictionary<int, object>();
        }

        /// <summary>
        /// Used by Replay. The maps are passed in so ids given by the outer reader stay valid
        /// inside a captured branch, and ids added there stay valid outside it.
        /// </summary>
        private ObjectReader(ObjectAccessorCache cache, ITypeResolver resolver, Type expected,
            Dictionary<object, int> order, Dictionary<int, object> byId)
        {
            _cache    = cache;
            _resolver = resolver;
            _expected = expected;
            _order    = order;
            _byId     = byId;
        }


        public void OnBegin(IXMLParser xmlParser)
        {
            // Clears the per-parse state so a reader can be reused. The shared maps are only
            // cleared by the reader that owns them.
            _stack.Clear();
            if (_ownMaps)
            {
                _order.Clear();
                _byId.Clear();
            }

            _capture = null;
            _skip    = 0;
            _result  = null;
            _haveResult = false;
        }

        public void OnEnd(IXMLParser xmlParser)
        {
        }


        /// <summary>
        /// Order matters here: a running capture takes every tag raw, then skipped content is
        /// counted, and only then is a new frame bound. `single` marks a self-closing tag, which is
        /// bound and closed at once.
        /// </summary>
        public void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool single)
        {
            if (_capture != null)
            {
                CaptureOpen(elementOpen, single);
                return;
            }

            if (_skip > 0)
            {
                // Only tags that will get a close tag deepen the skip. Counting a self-closing tag
                // would leave _skip above zero, and the supplied frame would never close.
                if (!single)
                    _skip++;
                return;
            }

            ReadFrame frame = new ReadFrame();
            frame.Name       = elementOpen.Name;
            frame.Text       = new StringBuilder();
            frame.Attributes = CopyAttributes(elementOpen);

            if (_branch != null)
            {
                // The handler gets a copy of the attributes, so edits it makes in Wants do not
                // leak into this frame unless HandleElement takes them over.
                var open = new WelmeLio.Core.Text.SerialObject.SerialXML.Model.XmlBranchOpen(
                    frame.Name, CopyMap(frame.Attributes), single, PeekExpected(frame));

                var want = _branch.Wants(open);
                
                if (want == WelmeLio.Core.Text.SerialObject.SerialXML.Constant.XmlBranchWant.Element)
                {
                    HandleElement(frame, open, single);
                    return;
                }

                if (want == WelmeLio.Core.Text.SerialObject.SerialXML.Constant.XmlBranchWant.Branch)
                {
                    // A self-closing branch has no content and no close tag, so it is finished
                    // right away. Otherwise tags go into the capture until its depth falls back to
                    // zero.
                    _capture = new BranchCapture(open, frame.Name);
                    if (single)
                        FinishCapture();
                    return;
                }
            }

            // The frame is bound while its parent is still on top of the stack and pushed only
            // afterwards. BindFrame relies on Peek returning the parent.
            BindFrame(frame);
            _stack.Push(frame);

            if (single)
                CloseFrame();
        }

        public void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText)
        {
            if (_capture != null)
            {
                // Text inside a capture is appended as it arrives, with no decoding. Entity
                // encoding, if the parser passes it through undecoded, carries over into the
                // replayed markup.
                if (elementText.Content != null)
                    _capture.Inner.Append(elementText.Content);
                return;
            }

            if (_skip > 0)
                return;

            if (_stack.Count == 0)
                return;

            if (elementText.Content == null)
                return;

            // Text goes to the innermost open frame. Frames that are not values hold on to it but
            // never read it.
            _stack.Peek().Text.Append(elementText.Content);
        }

        public void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose)
        {
            if (_capture != null)
            {
                CaptureClose(elementClose);
                return;
            }

            if (_skip > 0)
            {
                // A count of 1 stands for the handler-supplied frame itself. For
                // <A><B/><C>x</C></A>, A sets 1, B leaves it, C raises it to 2, </C> drops it to
                // 1, and </A> drops it to 0 and closes the frame.
                _skip--;
                if (_skip == 0)
                    CloseFrame();
                return;
            }

            CloseFrame();
        }


        public void OnDirective(IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        public void OnComment(IXMLParser xmlParser, XMLElementText elementText)
        {
        }


        // An element the handler asked for. Either it supplies an object for the member, or the element is
        // bound as a frame under the name and attributes the handler left on it.
        private void HandleElement(ReadFrame frame, WelmeLio.Core.Text.SerialObject.SerialXML.Model.XmlBranchOpen open,
            bool single)
        {
            // A result with a value makes the handler's object stand for the element, and the
            // element's content is then skipped.
            var result = _branch.ReadElement(open);
            
            if (result != null && result.HasValue)
            {
                ReadFrame made = new ReadFrame();
                made.Name = frame.Name;
                made.Kind = FrameKind.Object;
                made.Value = result.Item;
                // The supplied object takes the next reference id, as if it had been read, and its
                // member is matched under the element's original name rather than any name the
                // handler set.
                Remember(result.Item);
                AssignMember(made, frame.Name);

                _stack.Push(made);
                if (single)
                    CloseFrame();
                else
                    _skip = 1;
                return;
            }

            // With no value from the handler, the element is bound with the name and attributes
            // left on the open object. A rename therefore changes which member or type the element
            // maps to.
            frame.Name       = open.Name;
            frame.Attributes = open.Attributes;
            BindFrame(frame);

            _stack.Push(frame);
            if (single)
                CloseFrame();
        }

        /// <summary>
        /// An empty stack means this is the top element. Otherwise the frame on top of the stack is
        /// its parent.
        /// </summary>
        private void BindFrame(ReadFrame frame)
        {
            if (_stack.Count == 0)
            {
                BindRoot(frame);
                return;
            }

            BindChild(_stack.Peek(), frame);
        }

        // Every element inside a captured branch reproduced as it was, so a handler reads the member
        // exactly as it stood and the read lands where plain decoding would have put it.
        private void CaptureOpen(XMLElementOpen elementOpen, bool single)
        {
            // The tag is appended as markup, and each tag that will close raises the depth. For a
            // capture of <M><X/><Y>1</Y></M>, depth goes 1, stays 1 at X, becomes 2 at Y, returns
            // to 1 at </Y> and reaches 0 at </M>.
            _capture.Inner.Append(elementOpen.ToMarkUp());
            if (!single)
                _capture.Depth++;
        }

        private void CaptureClose(XMLElementClose elementClose)
        {
            _capture.Depth--;
            // The close tag that brings the depth to zero belongs to the branch's own element. It
            // is not put into Inner, because Markup rebuilds that element from Open.
            if (_capture.Depth <= 0)
            {
                FinishCapture();
                return;
            }

            _capture.Inner.Append(elementClose.ToMarkUp());
        }

        private void FinishCapture()
        {
            BranchCapture capture = _capture;
            // The capture is cleared before anything else, so the AcceptValue and CloseFrame calls
            // below see ordinary frame handling instead of capture mode.
            _capture = null;

            if (capture == null)
                return;

            // The body decodes lazily: the captured markup is parsed only if the handler calls
            // Read.
            var body = new WelmeLio.Core.Text.SerialObject.SerialXML.Model.XmlBranchBody(
                () => Replay(capture));

            var result = _branch.ReadBranch(capture.Open, body);

            if (result != null && result.HasValue)
            {
                AcceptValue(capture.MemberName, result.Item);
                return;
            }

            // If the handler returns no value, the branch is decoded here as it would have been
            // without a handler. When the handler already called Read, this is a second, separate
            // replay.
            AcceptValue(capture.MemberName, Replay(capture));
        }

        // Decodes a captured branch through a reader of its own. References resolve against the maps this
        // reader shares, so a captured alias still lands as the same object it aliased.
        private object Replay(BranchCapture capture)
        {
            string               markup = Markup(capture);
            // The nested reader starts with no existing object and uses the type PeekExpected
            // worked out for the branch, so its root binds against the member's type.
            ObjectReader         reader = new ObjectReader(_cache, _resolver, capture.Open.Expected, _order, _byId);
            XMLParser            parser = new XMLParser();

            using (StringReader text = new StringReader(markup))
                parser.ProcessSource(text, reader);

            return reader.Result;
        }

        /// <summary>
        /// Rebuilds the branch's outer element from the open object, so a name or attributes the
        /// handler changed take effect. The captured inner markup is placed between the rebuilt
        /// tags.
        /// </summary>
        private static string Markup(BranchCapture capture)
        {
            StringBuilder text = new StringBuilder();
            string        name = capture.Open.Name;

            // An element with no name still needs a tag to parse, so "Item" is used. That name is
            // also accepted for simple collection items.
            if (string.IsNullOrEmpty(name))
                name = "Item";

            text.Append('<');
            text.Append(name);

            if (capture.Open.Attributes != null)
            {
                foreach (KeyValuePair<string, string> pair in capture.Open.Attributes)
                {
                    text.Append(' ');
                    text.Append(pair.Key);
                    text.Append("=\"");
                    // Attribute values were decoded in CopyAttributes, so here they are cleaned
                    // and encoded again before being written back into markup.
                    text.Append(XmlSerialization.EncodeXmlString(XmlSerialization.CleanXmlString(pair.Value ?? string.Empty)));
                    text.Append('"');
                }
            }

            if (capture.Open.IsEmpty)
            {
                text.Append("/>");
                return text.ToString();
            }

            text.Append('>');
            text.Append(capture.Inner);
            text.Append("</");
            text.Append(name);
            text.Append('>');

            return text.ToString();
        }

        // A value a handler produced stands as the completed object, and the frame is closed at once.
        private void AcceptValue(string memberName, object value)
        {
            // The value is pushed as a finished Object frame and closed at once. Apply then
            // assigns it to the member AssignMember found in the parent.
            ReadFrame frame = new ReadFrame();
            frame.Name  = memberName;
            frame.Kind  = FrameKind.Object;
            frame.Value = value;
            Remember(value);
            AssignMember(frame, memberName);

            _stack.Push(frame);
            CloseFrame();
        }

        // The value accessor a produced value stands for, taken from the object the values were read for.
        private void AssignMember(ReadFrame frame, string name)
        {
            // Only an Object parent with an instance can own a member. Under a collection the
            // frame keeps no member, and Apply adds the value to the container instead.
            if (_stack.Count == 0)
                return;

            ReadFrame parent = _stack.Peek();
            if (parent.Kind != FrameKind.Object || parent.Value == null)
                return;

            IObjectAccessor accessor = _cache.GetAccessorFromObject(parent.Value);
            if (accessor == null)
                return;

            IValueAccessor member = accessor.GetAccessor(name);
            // When no member has the element's name, the value's runtime type picks the member,
            // and only a single matching member counts.
            if (member == null && frame.Value != null)
                member = FindMember(parent.Value, frame.Value.GetType());

            frame.Member = member;
        }

        // The type the element about to open is read as, worked out the same way BindChild works out the
        // opening tag.
        private Type PeekExpected(ReadFrame frame)
        {
            if (_stack.Count == 0)
                return _expected;

            ReadFrame parent = _stack.Peek();

            // The collection check must come before the object check, because collection frames
            // also carry a Value. Entry children are typed by name: "Key" takes the key type, and
            // anything else takes the value type.
            if (parent.Kind == FrameKind.Collection)
                return parent.ItemType == null ? null : parent.ItemType.Type;

            if (parent.Kind == FrameKind.Entry)
            {
                TypeMeta meta = frame.Name == "Key" ? parent.KeyType : parent.ItemType;
                return meta == null ? null : meta.Type;
            }

            if (parent.Kind == FrameKind.Object && parent.Value != null)
            {
                IObjectAccessor accessor = _cache.GetAccessorFromObject(parent.Value);
                if (accessor == null)
                    return null;

                IValueAccessor member = accessor.GetAccessor(frame.Name);
                if (member == null || member.ReturnType == null)
                    return null;

                return member.ReturnType.Type;
            }

            return null;
        }

        private static Dictionary<string, string> CopyMap(Dictionary<string, string> source)
        {
            // Ordinal comparer, the same as CopyAttributes, so attribute names stay case-sensitive
            // in the copy.
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.Ordinal);
            if (source == null)
                return map;

            foreach (KeyValuePair<string, string> pair in source)
                map[pair.Key] = pair.Value;

            return map;
        }

        private void BindRoot(ReadFrame frame)
        {
            frame.IsRoot = true;

            // An existing target object takes precedence over the element name. Its own runtime
            // type decides between filling a collection and setting members on the object.
            if (_existing != null)
            {
                TypeMeta existingMeta = _cache.MetaCache[_existing.GetType()];
                frame.Declared = existingMeta;
                frame.Expected = _existing.GetType();
                if (existingMeta.CanIterate)
                {
                    BeginCollection(frame, null, null);
                    return;
                }
                frame.Kind  = FrameKind.Object;
                frame.Value = _existing;
                Remember(_existing);
                ApplyAttributes(frame);
                return;
            }

            Type expected = _expected;
            // The element name overrides the expected type only when it resolves to a type. For
            // example, <Circle> read with an expected Shape binds as Circle if the resolver finds
            // it.
            if (expected == null || !TypeNames.Matches(expected, frame.Name))
            {
                Type found = TypeLookup.Resolve(_cache, frame.Name, expected, _resolver);
                if (found != null)
                    expected = found;
            }

            if (expected == null)
            {
                // With no type known, the root becomes an Object frame with no instance. BindChild
                // can then create one from the first child's element name.
                frame.Kind     = FrameKind.Object;
                frame.Expected = typeof(object);
                return;
            }

            TypeMeta meta = _cache.MetaCache[expected];
            frame.Declared = meta;
            frame.Expected = expected;

            if (meta.CanIterate)
            {
                BeginCollection(frame, null, null);
                return;
            }

            if (meta.IsAssignable)
            {
                frame.Kind     = FrameKind.Value;
                // Simple roots read their text as meta.Return, the type that is finally produced,
                // rather than the declared type.
                frame.Expected = meta.Return;
                return;
            }

            BeginObject(frame, expected, null, null);
        }

        private void BindChild(ReadFrame parent, ReadFrame frame)
        {
            if (parent.Kind == FrameKind.Dictionary)
            {
                // Every child of a dictionary is an entry, whatever its name. Its types come from
                // the dictionary so the Key and Value children can be bound.
                frame.Kind     = FrameKind.Entry;
                frame.KeyType  = parent.KeyType;
                frame.ItemType = parent.ItemType;
                return;
            }

            if (parent.Kind == FrameKind.Entry)
            {
                // Entry children other than Key and Value stay Kind None and are ignored when they
                // close.
                if (frame.Name != "Key" && frame.Name != "Value")
                    return;

                TypeMeta entryMeta = frame.Name == "Key" ? parent.KeyType : parent.ItemType;
                BindTyped(frame, entryMeta, null, null);
                return;
            }

            if (parent.Kind == FrameKind.Collection)
            {
                BindItem(parent, frame);
                return;
            }

            if (parent.Kind != FrameKind.Object)
                return;

            if (parent.Value != null)
            {
                // The member named like the element takes precedence, and its return type drives
                // the binding.
                IValueAccessor named = _cache.GetAccessorFromObject(parent.Value).GetAccessor(frame.Name);
                if (named != null)
                {
                    BindTyped(frame, named.ReturnType, named, parent.Value);
                    return;
                }
            }

            if (parent.Value == null)
            {
                // An Object frame with no instance is filled from its child. A simple type makes
                // the child's text become the parent's value through FillsParent. A complex type
                // creates the instance and makes it the parent's value at once, so later siblings
                // bind against it.
                Type expected = parent.Expected == typeof(object) ? null : parent.Expected;
                Type found    = TypeLookup.Resolve(_cache, frame.Name, expected, _resolver);
                if (found != null)
                {
                    TypeMeta foundMeta = _cache.MetaCache[found];
                    if (foundMeta.IsAssignable)
                    {
                        frame.Kind        = FrameKind.Value;
                        frame.Expected    = foundMeta.Return;
                        frame.Declared    = foundMeta;
                        frame.FillsParent = true;
                    }
                    else
                    {
                        BeginObject(frame, found, null, null);
                        parent.Value = frame.Value;
                    }
                    return;
                }
            }

            if (parent.Value != null)
            {
                // Last fallback: the element name is read as a type, and the child binds to the
                // parent's single member that can hold it. With no match or more than one, the
                // frame stays None and is dropped.
                Type found = TypeLookup.Resolve(_cache, frame.Name, null, _resolver);
                if (found != null)
                {
                    IValueAccessor member = FindMember(parent.Value, found);
                    if (member != null)
                        BindTyped(frame, member.ReturnType, member, parent.Value);
                }
            }
        }

        private void BindItem(ReadFrame parent, ReadFrame frame)
        {
            TypeMeta itemMeta = parent.ItemType;
            Type     itemType = itemMeta != null ? itemMeta.Type : typeof(object);

            // Simple items are accepted under their type's name or under "Item", so <int>5</int>
            // and <Item>5</Item> both read as list items of int.
            if (itemMeta != null && itemMeta.IsAssignable)
            {
                if (TypeNames.Matches(itemType, frame.Name) || frame.Name == "Item")
                {
                    frame.Kind     = FrameKind.Value;
                    frame.Expected = itemMeta.Return;
                    frame.Declared = itemMeta;
                    return;
                }
            }

            Type name = itemType;
            if (itemMeta == null || !TypeNames.Matches(itemType, frame.Name))
            {
                // Otherwise the element name can pick a type more specific than the item type, for
                // example a subclass of the declared item type.
                Type named = TypeLookup.Resolve(_cache, frame.Name, itemType, _resolver);
                if (named != null)
                    name = named;
            }

            TypeMeta itemNamedMeta = _cache.MetaCache[name];
            frame.Declared = itemNamedMeta;
            if (itemNamedMeta.CanIterate)
            {
                frame.Expected = name;
                BeginCollection(frame, null, null);
                return;
            }
            if (itemNamedMeta.IsAssignable)
            {
                frame.Kind     = FrameKind.Value;
                frame.Expected = itemNamedMeta.Return;
                return;
            }
            BeginObject(frame, name, null, null);
        }

        /// <summary>
        /// Binds a frame whose type comes from a member or entry declaration. A null or unknown
        /// type, or object itself, gives an empty Object frame that only a child element name can
        /// fill.
        /// </summary>
        private void BindTyped(ReadFrame frame, TypeMeta meta, IValueAccessor member, object parentObject)
        {
            frame.Member = member;
            frame.Declared = meta;
            if (meta == null || meta.ValueType == ValueCode.Unknown || meta.Type == typeof(object))
            {
                frame.Kind     = FrameKind.Object;
                frame.Expected = typeof(object);
                return;
            }
            if (meta.CanIterate)
            {
                BeginCollection(frame, parentObject, member);
                return;
            }
            if (meta.IsAssignable)
            {
                frame.Kind = FrameKind.Value;
                frame.Expected = meta.Return;
                return;
            }

            Type type = meta.Return;
            frame.Expected = type;
            // Abstract and interface types cannot be created. The frame reuses the member's
            // current value and sets attributes on it. If the member is null, the frame stays
            // empty and its children are bound to no instance.
            if (type.IsAbstract || type.IsInterface)
            {
                frame.Kind = FrameKind.Object;
                if (member != null && parentObject != null)
                {
                    object existing = member.GetValue(parentObject);
                    if (existing != null)
                    {
                        frame.Value = existing;
                        Remember(existing);
                        ApplyAttributes(frame);
                    }
                }
                return;
            }
            BeginObject(frame, type, member, parentObject);
        }

        private void BeginObject(ReadFrame frame, Type type, IValueAccessor member, object parentObject)
        {
            frame.Kind     = FrameKind.Object;
            frame.Expected = type;

            // A `ref` attribute makes the frame an alias for an object already read, and no
            // instance is created.
            if (TryReference(frame))
                return;

            object value = null;
            if (member != null && parentObject != null)
                value = member.GetValue(parentObject);

            // The member's current object is filled in place when it suits the type. Otherwise, or
            // when it is null, a new instance is created through the accessor, as long as the type
            // is concrete.
            if (value == null || (type != null && !type.IsInstanceOfType(value)))
            {
                if (type != null && !type.IsAbstract && !type.IsInterface && type != typeof(object))
                    value = _cache.GetAccessor(type).CreateInstance();
            }

            frame.Value = value;
            if (value != null)
            {
                Remember(value);
                ApplyAttributes(frame);
            }
        }

        private void BeginCollection(ReadFrame frame, object parentObject, IValueAccessor member)
        {
            // The declared type falls back from the frame to the member and then to the expected
            // type, so a collection bound from any path has metadata for GetContainerType.
            TypeMeta declared = frame.Declared;
            if (declared == null && member != null)
                declared = member.ReturnType;
            if (declared == null && frame.Expected != null)
                declared = _cache.MetaCache[frame.Expected];

            frame.Declared = declared;
            frame.Kind = FrameKind.Collection;

            if (TryReference(frame))
                return;

            Type containerType = AcessorHelper.GetContainerType(declared);
            if (containerType == null)
                containerType = typeof(System.Collections.ArrayList);

            IContainerAccessor container = _cache.GetContainerAccessor(containerType);

            object value = null;
            if (member != null && parentObject != null)
                value = member.GetValue(parentObject);
            else if (frame.IsRoot && _existing != null)
                value = _existing;

            // A current array cannot grow, so it is replaced by a new container instance.
            // FinishCollection converts that back to an array when the declared type is an array.
            if (value == null || value.GetType().IsArray)
                value = container.CreateInstance();

            frame.Value = value;
            frame.Container = container;
            frame.ItemType = container.ItemType;

            // Dictionaries share the collection setup but take the Dictionary kind. BindChild then
            // turns their children into entries.
            if (container is IContainerAccessorDictionary dictionary)
            {
                frame.Kind    = FrameKind.Dictionary;
                frame.KeyType = dictionary.KeyType;
            }

            // The collection is numbered after its container value is settled. That is the object
            // a later `ref` resolves to, unless FinishCollection swaps in an array.
            Remember(value);
        }


        private void CloseFrame()
        {
            if (_stack.Count == 0)
                return;

            // Value and collection frames are finished before Apply, so the parent receives the
            // parsed value or typed array and not the raw text or temporary list.
            ReadFrame frame = _stack.Pop();

            switch (frame.Kind)
            {
                case FrameKind.Value:
                    FinishValue(frame);
                    break;
                case FrameKind.Collection:
                case FrameKind.Dictionary:
                    FinishCollection(frame);
                    break;
            }

            Apply(frame);
        }

        private void FinishValue(ReadFrame frame)
        {
            // Text is trimmed for every type except string, so " 42 " parses as 42 while string
            // content keeps its spaces. The text is then decoded with HTMLText.HtmlDecode.
            string raw = frame.Text == null ? string.Empty : frame.Text.ToString();

            if (frame.Expected != typeof(string))
                raw = raw.Trim();

            raw = HTMLText.HtmlDecode(raw);

            Type expected = frame.Expected;

            if (expected == null || expected == typeof(string))
            {
                frame.Value = raw;
                return;
            }

            // Empty text gives null for a non-string type. Apply then skips a null meant for a
            // non-nullable value type, so the member keeps its current value.
            if (string.IsNullOrEmpty(raw))
            {
                frame.Value = null;
                return;
            }

            TypeMeta meta = frame.Declared ?? _cache.MetaCache[expected];
            frame.Value = ParserHelper.Parse(meta, raw);
        }

        private void FinishCollection(ReadFrame frame)
        {
            if (frame.Declared != null && frame.Declared.ValueType == ValueCode.Array)
            {
                // Array items were gathered in an ArrayList and are now copied into an array of
                // the item type. The list's reference id moves to the array, so for id 3 both
                // _order and _byId now point to the array.
                if (frame.Value is System.Collections.ArrayList list && frame.Container != null)
                {
                    frame.Value = list.ToArray(frame.Container.ItemType.Type);

                    int id;
                    if (_order.TryGetValue(list, out id))
                    {
                        _order.Remove(list);
                        _order[frame.Value] = id;
                        _byId[id] = frame.Value;
                    }
                }
            }
        }

        private void Apply(ReadFrame frame)
        {
            if (_stack.Count == 0)
            {
                // A top-level frame has no parent to receive it, so its value becomes the result,
                // but only the first time.
                if (!_haveResult)
                {
                    _result = frame.Value;
                    _haveResult = true;
                }
                return;
            }

            ReadFrame parent = _stack.Peek();

            if (frame.Kind == FrameKind.None)
                return;

            // Collection items are added in the order their elements close, whatever their kind. A
            // reference frame therefore adds the aliased object.
            if (parent.Kind == FrameKind.Collection)
            {
                if (parent.Container != null)
                    parent.Container.Add(parent.Value, frame.Value);
                return;
            }

            // An entry is added only once it closes, after its Key and Value children have filled
            // Key and EntryValue. A missing child leaves that part null.
            if (parent.Kind == FrameKind.Dictionary && frame.Kind == FrameKind.Entry)
            {
                if (parent.Container is IContainerAccessorDictionary dictionary)
                    dictionary.Add(parent.Value, frame.Key, frame.EntryValue);
                return;
            }

            if (parent.Kind == FrameKind.Entry)
            {
                if (frame.Name == "Key")
                    parent.Key = frame.Value;
                else if (frame.Name == "Value")
                    parent.EntryValue = frame.Value;
                return;
            }

            // Runs before the member assignment, so a parent that was empty gets the child's
            // simple value, and the frame has no Member to apply afterwards.
            if (frame.FillsParent && parent.Value == null)
                parent.Value = frame.Value;

            if (frame.Member != null && parent.Value != null)
            {
                // A null cannot go into a non-nullable value type member, so the member is left as
                // it was instead of being set.
                if (frame.Value == null && frame.Member.ReturnType.Type.IsValueType
                    && !frame.Member.ReturnType.IsNullable)
                {
                    return;
                }

                object result = frame.Member.SetValue(parent.Value, frame.Value);
                // A non-null result from SetValue replaces the parent's value. Later siblings and
                // the grandparent then see that returned object.
                parent.Value = result ?? parent.Value;
            }
        }

        private void ApplyAttributes(ReadFrame frame)
        {
            if (frame.Value == null || frame.Attributes == null)
                return;

            IObjectAccessor accessor = _cache.GetAccessorFromObject(frame.Value);
            if (accessor == null)
                return;

            foreach (KeyValuePair<string, string> pair in frame.Attributes)
            {
                // `ref` is the reference marker unless the type itself has a member named ref. In
                // that case it is applied as an ordinary property like the others.
                if (string.Equals(pair.Key, "ref", StringComparison.Ordinal) && !accessor.HasAccessor("ref"))
                    continue;

                IValueAccessor member = accessor.GetAccessor(pair.Key);
                // Only writable simple members are set from attributes. Unknown attribute names
                // and complex members are skipped without error.
                if (member == null || member.ReadOnly || !member.ReturnType.IsAssignable)
                    continue;

                // Same null rule as Apply: an attribute that parses to null is not stored in a
                // non-nullable value type member.
                object parsed = ParserHelper.Parse(member.ReturnType, pair.Value);
                if (parsed == null && member.ReturnType.Type.IsValueType && !member.ReturnType.IsNullable)
                    continue;

                object result = member.SetValue(frame.Value, parsed);
                frame.Value = result ?? frame.Value;
            }
        }


        /// <summary>
        /// Returns true when the frame was resolved as an alias. The frame's value is then the
        /// numbered object, or null when no object has that id yet.
        /// </summary>
        private bool TryReference(ReadFrame frame)
        {
            string tag;
            if (frame.Attributes == null || !frame.Attributes.TryGetValue("ref", out tag))
                return false;

            // A concrete expected type that has its own ref member keeps `ref` as data, and the
            // element is read normally.
            if (frame.Expected != null && frame.Expected != typeof(object)
                && !frame.Expected.IsAbstract && !frame.Expected.IsInterface)
            {
                IObjectAccessor accessor = _cache.GetAccessor(frame.Expected);
                if (accessor != null && accessor.HasAccessor("ref"))
                    return false;
            }

            int id;
            // Only an integer tag in invariant culture counts as an id. Any other text leaves the
            // element to be read as a fresh object.
            if (!int.TryParse(tag, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                return false;

            frame.Kind  = FrameKind.Reference;
            frame.Value = Find(id);
            return true;
        }

        /// <summary>
        /// Looks for the single member whose type can hold `found`, with object-typed members
        /// matching anything. A second match returns null at once, because two candidates are
        /// ambiguous. With members string Name and object Tag, a string value matches both and gets
        /// null.
        /// </summary>
        private IValueAccessor FindMember(object target, Type found)
        {
            IObjectAccessor type = _cache.GetAccessorFromObject(target);
            if (type == null)
                return null;

            IValueAccessor best = null;
            foreach (IValueAccessor member in type)
            {
                Type memberType = member.ReturnType.Return;
                if (memberType == null)
                    continue;
                if (memberType != typeof(object) && !memberType.IsAssignableFrom(found))
                    continue;
                if (best != null)
                    return null;
                best = member;
            }

            return best;
        }

        private void Remember(object value)
        {
            if (value == null)
                return;

            // Value types have no identity worth aliasing, so they are neither numbered nor
            // counted.
            if (value.GetType().IsValueType)
                return;

            if (_order.ContainsKey(value))
                return;

            // Ids follow the map size, so they run 1, 2, 3 in first-seen order. This holds only
            // because entries are never removed without being put back, as FinishCollection does.
            int id = _order.Count + 1;
            _order.Add(value, id);
            _byId.Add(id, value);
        }

        /// <summary>
        /// An unknown id gives null rather than an error, so a reference to an object not yet read
        /// leaves the frame with no value.
        /// </summary>
        private object Find(int id)
        {
            object value;
            return _byId.TryGetValue(id, out value) ? value : null;
        }

        private static Dictionary<string, string> CopyAttributes(XMLElementOpen elementOpen)
        {
            Dictionary<string, string> copy = new Dictionary<string, string>(StringComparer.Ordinal);
            if (elementOpen.ParsedParamters == null)
                return copy;

            // Attribute values are decoded here once. ApplyAttributes and TryReference then work
            // on plain text, and Markup has to encode them again.
            foreach (KeyValuePair<string, string> pair in elementOpen.ParsedParamters)
                copy[pair.Key] = HTMLText.HtmlDecode(pair.Value);

            return copy;
        }

        // A branch captured whole, in the order its tags arrived, ready to be decoded on its own.
        private sealed class BranchCapture
        {
            public readonly WelmeLio.Core.Text.SerialObject.SerialXML.Model.XmlBranchOpen Open;
            public readonly string                                                          MemberName;
            public readonly StringBuilder                                                   Inner;

            public int Depth;

            public BranchCapture(WelmeLio.Core.Text.SerialObject.SerialXML.Model.XmlBranchOpen open, string memberName)
            {
                Open       = open;
                MemberName = memberName;
                Inner      = new StringBuilder();
                // A self-closing branch starts at depth 0 because no close tag will arrive.
                // Non-empty branches start at 1 for their own element.
                Depth      = open.IsEmpty ? 0 : 1;
            }
        }

    }
}
