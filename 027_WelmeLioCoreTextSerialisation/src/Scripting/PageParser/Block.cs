using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Helper;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser {
    public abstract class Block {
        private readonly IBlockContainer _bcParent;

        protected Block(IBlockContainer bcParent) {
            _bcParent = bcParent;
        }

        /// <summary> Block container that holds this Block </summary>
        public IBlockContainer Parent {
            get { return _bcParent; }
        }

        /// <summary> Notification that the block rendering process is about to start </summary>
        /// <param name="tokenResolver">Token resolver to use to evaluate embedded tokens</param>
        /// <param name="sbOutput">Output buffer to use for any text generated as output</param>
        public virtual void BeginRender(TokenResolverBatch tokenResolver, StringBuilder sbOutput) {
        }

        /// <summary>
        /// Render the block and any sub blocks using a token processor, writing to an output string builder
        /// </summary>
        /// <param name="tokenResolver">Token resolver to use to evaluate embedded tokens</param>
        /// <param name="sbOutput">Output buffer to use for any text generated as output</param>
        public abstract void Render(TokenResolverBatch tokenResolver, StringBuilder sbOutput);

        /// <summary>
        /// Notification that the rendering of all blocks has completed
        /// </summary>
        /// <param name="tokenResolver">Token resolver to use to evaluate embedded tokens</param>
        /// <param name="sbOutput">Output buffer to use for any text generated as output</param>
        public virtual void EndRender(TokenResolverBatch tokenResolver, StringBuilder sbOutput) {
        }

        /// <summary>
        /// Calculate the singular version of the last part of a scope name, typically used to find a loop item name
        /// </summary>
        /// <param name="strSource">Source string to examine</param>
        /// <param name="removePlural">Whether to attempt to convert plural form to singular</param>
        protected string GetLoopScopeName(string strSource, bool removePlural) {
            // With no '.', LastIndexOf gives -1 and the index becomes 0, so the whole string is
            // used; "Order.Items" gives "Items".
            var scopeIndex = strSource.LastIndexOf('.') + 1;
            var scopeName = strSource.Substring(scopeIndex);
            if (removePlural) {
                scopeName = ObjectPropertyHelper.SingularName(scopeName);
            }
            return scopeName;
        }
    }
}
