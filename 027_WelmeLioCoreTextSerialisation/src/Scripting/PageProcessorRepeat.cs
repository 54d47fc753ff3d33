using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Scripting.Extensions;
using WelmeLio.Core.Text.Serialisation.Scripting.Helper;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    /// <summary>
    /// Splits a template into static and repeating sections so repeating ones can be rendered once
    /// per record while static ones render only once.
    /// </summary>
    public class PageProcessorRepeat
    {
        // data types
        private class Entry
        {
            public BlockDocument BlockRoot;
            public PageCompiler.OutputBlock Output;
        }
        // Variables
        private readonly ITokenParser _tokenParser;
        private readonly IOutputCompiler _outputCompiler;
        private readonly bool _removeBlockPlural;
        private readonly TokenResolverBatch _tokenResolver;
        private bool _staticRendered;
        private readonly List<Entry> _documentList = new List<Entry>();
        // Constructors
        public PageProcessorRepeat(ITokenParser tokenParser, IOutputCompiler outputCompiler, bool removeBlockPlural = true)
        {
            _tokenParser = tokenParser;
            _outputCompiler = outputCompiler;
            _removeBlockPlural = removeBlockPlural;
            // Create data source.
            _tokenResolver = new TokenResolverBatch();
        }
        // Properties
        public bool RemoveBlockPlural
        {
            get
            {
                return _removeBlockPlural;
            }
        }
        public TokenResolverBatch TokenSource
        {
            get
            {
                return _tokenResolver;
            }
        }
        // Methods
        public void Initialise(string strTemplate)
        {
            BlockCompiler bcFactory = new BlockCompiler(_tokenParser, _removeBlockPlural);
            BlockDocument bdCurrent = null;
            // clear the process
            _documentList.Clear();
            _staticRendered = false;
            // initialise the output
            _outputCompiler.Initialise();
            BlockDocument bcRoot = bcFactory.BuildPageTree(strTemplate);
            // Every repeating block sits alone in its own section; consecutive static blocks share
            // one.
            foreach (Block blkChild in bcRoot.Children())
            {
                if (blkChild.IsRepeat())
                {
                    // Ensure that we have a break before a repeated block.
                    bdCurrent = null;
                }
                if (bdCurrent == null)
                {
                    // Create a new page section. A section is a contiguous group of static or repeating blocks. Changes start a new section.
                    bdCurrent = new BlockDocument();
                    PageCompiler.OutputBlock bufferOut = _outputCompiler.CreateOutput(bdCurrent);
                    _documentList.Add(new Entry{BlockRoot = bdCurrent, Output = bufferOut});
                }
                bdCurrent.Add(blkChild);
                if (blkChild.IsRepeat())
                {
                    // Ensure again that we have a break between repeated blocks.
                    bdCurrent = null;
                }
            }
            // Initialise document. This conducts begin renders that setup initial environments.
            foreach (Entry docCurrent in _documentList)
            {
                docCurrent.BlockRoot.BeginRender(_tokenResolver, docCurrent.Output.TextBuffer);
            }
        }
        /// <summary>
        /// Call Initialise first; before it the section list is empty and nothing renders.
        /// </summary>
        public void ProcessNext()
        {
            // static sections are only rendered on the first pass; repeating sections are rendered every time.
            bool bRepeatAvailable = !_staticRendered;
            foreach (Entry docCurrent in _documentList)
            {
                if (bRepeatAvailable || docCurrent.BlockRoot.IsRepeat)
                {
                    docCurrent.BlockRoot.Render(_tokenResolver, docCurrent.Output.TextBuffer);
                    // Each section flushes its own buffer right after rendering, keeping output
                    // order per section.
                    docCurrent.Output.Flush();
                }
            }
            _staticRendered = true;
        }
        /// <summary>
        /// Calling Finalise without any ProcessNext still emits static sections once, so a run with
        /// no records yields the fixed content.
        /// </summary>
        public void Finalise(bool bSuccessful)
        {
            // render any remaining static elements that are left
            if (!_staticRendered)
            {
                foreach (Entry docCurrent in _documentList)
                {
                    if (!docCurrent.BlockRoot.IsRepeat)
                    {
                        docCurrent.BlockRoot.Render(_tokenResolver, docCurrent.Output.TextBuffer);
                        docCurrent.Output.Flush();
                    }
                }
                _staticRendered = true;
            }
            // End all documents
            foreach (Entry docCurrent in _documentList)
            {
                docCurrent.BlockRoot.EndRender(_tokenResolver, docCurrent.Output.TextBuffer);
            }
            // Runs after every section's EndRender so the compiler sees complete buffers.
            _outputCompiler.Finalise(bSuccessful);
        }
    }
}
