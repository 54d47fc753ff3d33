/*
 * Serialises an object graph to XML by walking it recursively and sending open, close and text
 * events to an XMLFormatter over the caller's TextWriter. Write sets up the formatter and clears
 * the reference table. Each value is then offered to an optional branch hook before WriteBody
 * chooses text, collection or object output from its TypeMeta, with members and items recursing
 * through WriteTyped. Every element helper writes through the _formatter field, so they only work
 * during a Write call. Reference-type objects and collections are numbered on first visit, and a
 * later visit in the same call becomes a ref element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.Text.Format.XML;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Formatting;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.SerialXML.Helper;
using WelmeLio.Core.Text.SerialObject.SerialXML.Model;
using WelmeLio.Core.Text.SerialObject.Shared.Helper;
using WelmeLio.Core.Text.SerialObject.Shared.Output;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Writer
{
    internal class ObjectWriter
    {
        private readonly ObjectAccessorCache _cache;
        private readonly OutputOptions       _options;
        private readonly Interface.IXmlBranch _branch;
        /// <summary>
        /// Maps each reference-type object or collection already written in the current Write call
        /// to its 1-based id; keyed by reference identity, so distinct objects that compare equal
        /// still get separate entries.
        /// </summary>
        private readonly Dictionary<object, int> _seen;

        /// <summary>
        /// Assigned by each Write call and used by every element helper; null until the first
        /// Write.
        /// </summary>
        private XMLFormatter _formatter;
        
        public ObjectWriter(ObjectAccessorCache cache, OutputOptions options, Interface.IXmlBranch branch)
        {
            _cache  = cache;
            _options = options ?? new OutputOptions();
            _branch = branch;
            _seen   = new Dictionary<object, int>(ReferenceComparer<object>.Default);
        }

        public void Write(object value, TextWriter writer)
        {
            XMLFormatter formatter = new XMLFormatter(writer);
            // FormatOutput off selects compact output; a negative Indent is clamped to 0.
            formatter.Compact    = !_options.FormatOutput;
            formatter.BaseIndent = Math.Max(0, _options.Indent);
            
            _formatter = formatter;
            // Ids restart at 1 on each Write, so a reused writer never refers to objects from an
            // earlier document.
            _seen.Clear();
            
            formatter.OnBegin(null);
            
            // A null root writes no element, only the begin and end events.
            if (value != null)
            {
                TypeMeta meta = _cache.MetaCache[value.GetType()];
                string tag = TypeNames.ToXmlTag(value.GetType());
                
                // The root has no member name, so its element is named from its runtime type
                // unless the branch writes it.
                if (!TryBranch(value, meta, tag))
                {
                    WriteBody(value, meta, tag);
                }
            }
            
            formatter.OnEnd(null);
        }
        
        /// <summary>
        /// Writes one member value or collection item against its declared type; name is null for
        /// collection items, whose element is then named from their runtime type.
        /// </summary>
        private void WriteTyped(object value, TypeMeta declared, string name)
        {
            // Null named members become empty elements only with SerializeNullValues; null unnamed
            // items are always dropped.
            if (value == null)
            {
                if (name != null && _options.SerializeNullValues)
                {
                    WriteEmpty(name);
                }
                return;
            }
            
            if (TryBranch(value, declared, name))
            {
                return;
            }
            
            Type actual = value.GetType();
            TypeMeta meta = declared;
            // A missing declared meta, an unknown value code or a declared type of object says
            // nothing useful, so the runtime type's meta is used instead.
            bool declaredBare = meta == null || meta.ValueType == ValueCode.Unknown || meta.Type == typeof(object);
            string tag = TypeNames.ToXmlTag(actual);
            
            if (declaredBare)
            {
                meta = _cache.MetaCache[actual];
            }
            
            // A named member whose runtime type differs from both its declared type and return
            // type, and whose declared meta is neither text nor collection, must record the
            // runtime type.
            bool polymorphic = name != null && !declaredBare && actual != declared.Type && actual != declared.Return 
                && !meta.IsAssignable && !meta.CanIterate;
            
            // Such values are wrapped: a member Item declared as object and holding a value of
            // type X gives an Item element containing an element named from X's tag.
            if (declaredBare && name != null || polymorphic)
            {
                WriteOpen(name, null, false);
                WriteBody(value, _cache.MetaCache[actual], tag);
                WriteClose(name);
                return;
            }
            
            // Otherwise the member name, or the runtime type's tag for unnamed items, is the
            // single element name.
            string element = name ?? tag;
            WriteBody(value, meta, element);
        }

        private void WriteBody(object value, TypeMeta meta, string tag)
        {
            // Assignable is tested before CanIterate, so a type that is both is written as text.
            if (meta.IsAssignable)
            {
                WritePrimitive(tag, meta, value);
                return;
            }
            
            if (meta.CanIterate)
            {
                WriteCollection(tag, value, meta);
                return;
            }
            
            WriteObject(tag, value);
        }
        
        private void WritePrimitive(string tag, TypeMeta meta, object value)
        {
            // A null formatted text still gives an open and close pair with empty content, not a
            // self-closing tag.
            string text = FormatterHelper.FormatText(meta, value, _options) ?? string.Empty;
            
            WriteOpen(tag, null, false);
            WriteText(Encode(text));
            WriteClose(tag);
        }
        
        private void WriteObject(string tag, object value)
        {
            // Any repeat visit, not only a cycle, becomes a reference, so a shared object appears
            // in full only once.
            if (Circular(value))
            {
                WriteReference(tag, value);
                return;
            }
            
            IObjectAccessor accessor = _cache.GetAccessorFromObject(value);
            // Members are gathered first because the attributes must be known when the open tag is
            // written, and the tag self-closes only when no child elements remain.
            List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
            List<_MemberValue> contents = new List<_MemberValue>();
            
            foreach (IValueAccessor member in accessor)
            {
                object child = member.GetValue(value);
                
                // Only assignable members that MemberStyle marks as attributes go into the open
                // tag; a null attribute value is left out whatever SerializeNullValues says.
                if (member.ReturnType.IsAssignable && MemberStyle.IsXmlAttribute(value.GetType(), member.Name))
                {
                    if (child != null)
                    {
                        string text = FormatterHelper.FormatText(member.ReturnType, child, _options) ?? string.Empty;
                        attributes.Add(new KeyValuePair<string, string>(member.Name, Encode(text)));
                    }
                    continue;
                }
                
                if (child == null && !_options.SerializeNullValues)
                {
                    continue;
                }
                
                contents.Add(new _MemberValue(member, child));
            }
            
            // An object whose members are all attributes or skipped nulls becomes one self-closing
            // tag.
            bool single = contents.Count == 0;
            
            WriteOpen(tag, attributes, single);
            
            if (single)
            {
                return;
            }
            
            foreach (_MemberValue entry in contents)
            {
                WriteTyped(entry.Value, entry.Member.ReturnType, entry.Member.Name);
            }
            
            WriteClose(tag);
        }
        
        private void WriteCollection(string tag, object value, TypeMeta meta)
        {
            if (Circular(value))
            {
                WriteReference(tag, value);
                return;
            }
            
            IContainerAccessor container = _cache.GetContainerAccessor(meta);
            
            // Without a container accessor for the type, the collection is written as an empty
            // element.
            if (container == null)
            {
                WriteEmpty(tag);
                return;
            }
            
            // Items are buffered so an empty or null sequence can be written as a self-closing tag
            // before any open tag goes out.
            List<object> items = new List<object>();
            IEnumerable<object> fetched = container.FetchItems(value);
            
            if (fetched != null)
            {
                foreach (object item in fetched)
                {
                    items.Add(item);
                }
            }
            
            if (items.Count == 0)
            {
                WriteEmpty(tag);
                return;
            }
            
            IContainerAccessorDictionary dictionary = container as IContainerAccessorDictionary;
            
            WriteOpen(tag, null, false);
            
            if (dictionary != null)
            {
                // Each item must be a DictionaryEntry or the cast throws; each entry becomes a
                // DictionaryEntry element with Key and Value children typed by the accessor's key
                // and item types.
                foreach (System.Collections.DictionaryEntry entry in items)
                {
                    WriteOpen("DictionaryEntry", null, false);
                    WriteTyped(entry.Key, dictionary.KeyType, "Key");
                    WriteTyped(entry.Value, dictionary.ItemType, "Value");
                    WriteClose("DictionaryEntry");
                }
            }
            else
            {
                foreach (object item in items)
                {
                    // Items are passed unnamed, so each element is named from the item's runtime
                    // type.
                    WriteTyped(item, container.ItemType, null);
                }
            }
            
            WriteClose(tag);
        }

        private void WriteReference(string tag, object value)
        {
            // Without UseExtensions a repeated object becomes an empty element and its content is
            // not written.
            if (!_options.UseExtensions)
            {
                WriteEmpty(tag);
                return;
            }
            
            int id;
            // Circular has already stored the id, so the lookup finds it; for example, a later
            // visit to the root object writes ref with value 1.
            _seen.TryGetValue(value, out id);
            
            List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
            attributes.Add(new KeyValuePair<string, string>("ref", id.ToString(CultureInfo.InvariantCulture)));
            WriteOpen(tag, attributes, true);
        }

        private bool Circular(object value)
        {
            if (value == null)
            {
                return false;
            }
            
            // Boxed value types have no stable identity, so they are never tracked or referenced.
            if (value.GetType().IsValueType)
            {
                return false;
            }
            
            int id;
            
            if (_seen.TryGetValue(value, out id))
            {
                return true;
            }
            
            // Ids follow first-visit order: the first tracked object gets 1, the next 2.
            _seen.Add(value, _seen.Count + 1);
            return false;
        }

        /// <summary>
        /// Returns true when the branch wrote the value, either by returning true or by setting
        /// Handled on the emitter; false sends the value down the default path.
        /// </summary>
        private bool TryBranch(object value, TypeMeta declared, string name)
        {
            if (_branch == null)
            {
                return false;
            }
            
            Type declaredType = null;
            
            if (declared != null)
            {
                declaredType = declared.Type;
            }
            
            string tag = name;
            
            // Unnamed values fall back to the runtime type's tag, the same name the default path
            // would use.
            if (tag == null)
            {
                tag = TypeNames.ToXmlTag(value.GetType());
            }
            
            // The emitter gets WriteEmptyElement and WriteDirect as callbacks, so the branch
            // writes through this writer's formatter.
            XmlBranchWrite emitter = new XmlBranchWrite(value, declaredType, tag, WriteEmptyElement, WriteDirect);
            
            if (_branch.Write(emitter))
            {
                return true;
            }
            
            if (emitter.Handled)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Branch callback that writes a value by its runtime type without passing through
        /// TryBranch again, so a branch can delegate without re-entering itself.
        /// </summary>
        private void WriteDirect(object value, string tag)
        {
            if (value == null)
            {
                WriteEmpty(tag);
                return;
            }
            
            TypeMeta meta = _cache.MetaCache[value.GetType()];
            WriteBody(value, meta, tag);
        }
        
        private void WriteEmpty(string name)
        {
            WriteOpen(name, null, true);
        }

        /// <summary>
        /// Branch callback that writes a self-closing element, encoding each attribute value with
        /// null treated as empty; a null or empty dictionary gives no attributes.
        /// </summary>
        private void WriteEmptyElement(string name, IDictionary<string, string> attributes)
        {
            List<KeyValuePair<string, string>> converted = null;
            
            if (attributes != null && attributes.Count > 0)
            {
                converted = new List<KeyValuePair<string, string>>();
                
                foreach (KeyValuePair<string, string> attribute in attributes)
                {
                    string value = attribute.Value ?? string.Empty;
                    converted.Add(new KeyValuePair<string, string>(attribute.Key, Encode(value)));
                }
            }
            
            WriteOpen(name, converted, true);
        }
        
        /// <summary>
        /// Every name passes through TypeNames.ToXmlTag, including member names and fixed names
        /// such as DictionaryEntry; attribute values must already be encoded, and a repeated key
        /// keeps its last value.
        /// </summary>
        private void WriteOpen(string name, List<KeyValuePair<string, string>> attributes, bool single)
        {
            XMLElementOpen open = new XMLElementOpen(single ? StructureType.TagSingle : StructureType.TagOpen, TypeNames.ToXmlTag(name));
            
            if (attributes != null)
            {
                foreach (KeyValuePair<string, string> attribute in attributes)
                {
                    open.ParsedParamters[attribute.Key] = attribute.Value;
                }
            }
            
            _formatter.OnOpenTag(null, open, single);
        }
        
        private void WriteClose(string name)
        {
            // The name is mapped as in WriteOpen so the close tag matches its open tag.
            XMLElementClose close = new XMLElementClose(StructureType.TagClose, TypeNames.ToXmlTag(name));
            _formatter.OnCloseTag(null, close);
        }
        
        private void WriteText(string text)
        {
            XMLElementText element = new XMLElementText(text ?? string.Empty);
            _formatter.OnTextBlock(null, element);
        }

        private static string Encode(string text)
        {
            // Cleans the text with CleanXmlString, then escapes it with EncodeXmlString; null
            // becomes empty.
            return XmlSerialization.EncodeXmlString(XmlSerialization.CleanXmlString(text ?? string.Empty));
        }

        /// <summary>
        /// Pairs a member with the value read from it, so each value is read once while collecting
        /// and reused when writing the children.
        /// </summary>
        private struct _MemberValue
        {
            public readonly IValueAccessor Member;
            public readonly object Value;
            
            public _MemberValue(IValueAccessor member, object value)
            {
                Member = member;
                Value  = value;
            }
        }
    }
}
