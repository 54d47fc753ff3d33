/*
 * Adds the rule's fixed text to each source string. AddTextAction, built once from the rule's
 * position, decides where the text goes.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_TextAdd : Processor_Base
    {
        private readonly string _strText;
        private readonly AddTextAction _ataAdd;

        public Processor_TextAdd(Rule_TextAdd rbBuild)
            : base(rbBuild)
        {
            _strText = rbBuild.Text;
            _ataAdd = new AddTextAction(rbBuild.Position);
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // The processor keeps no per-call state, so every call applies the same text in the
            // same way.
            return _ataAdd.Process(strSource, _strText);
        }
    }
}
