/*
 * Renders a template string to text by parsing it into a BlockDocument tree with BlockCompiler and
 * then running BeginRender, Render and EndRender, in that order, into one StringBuilder. Every
 * call renders against the same TokenResolverBatch, so data sources added through TokenSource
 * before a call stay registered for later calls. Each string overload builds a new BlockCompiler
 * and so parses the template again.
 */
using System.Text;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.PageParser;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class PageProcessor
    {
        // Variables
        private readonly ITokenParser _tokenParser;
        /// <summary>
        /// Passed unchanged to each BlockCompiler this class creates.
        /// </summary>
        private readonly bool _removeBlockPlural;
        private readonly TokenResolverBatch _tokenResolver;
        // Constructors
        public PageProcessor(ITokenParser tokenParser, bool removeBlockPlural = true)
        {
            _tokenParser = tokenParser;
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
        /// <summary>
        /// Callers add their data sources here before calling ProcessPage, because the render steps
        /// resolve tokens only from this instance.
        /// </summary>
        public TokenResolverBatch TokenSource
        {
            get
            {
                return _tokenResolver;
            }
        }
        // Methods
        public string ProcessPage(string strTemplate)
        {
            StringBuilder sbOutput = new StringBuilder();
            // The string overload just collects the output of the StringBuilder overload below.
            ProcessPage(strTemplate, sbOutput);
            return sbOutput.ToString();
        }
        public void ProcessPage(string strTemplate, StringBuilder sbOutput)
        {
            BlockCompiler bcFactory = new BlockCompiler(_tokenParser, _removeBlockPlural);
            BlockDocument bcRoot = bcFactory.BuildPageTree(strTemplate);
            // render in a single operation.
            bcRoot.BeginRender(_tokenResolver, sbOutput);
            bcRoot.Render(_tokenResolver, sbOutput);
            bcRoot.EndRender(_tokenResolver, sbOutput);
        }
        /// <summary>
        /// Skips parsing and renders a tree the caller has already built, with the same three-step
        /// order and the same token source.
        /// </summary>
        public void ProcessPage(BlockDocument bcProcess, StringBuilder sbOutput)
        {
            // render in a single operation.
            bcProcess.BeginRender(_tokenResolver, sbOutput);
            bcProcess.Render(_tokenResolver, sbOutput);
            bcProcess.EndRender(_tokenResolver, sbOutput);
        }
    }
}
