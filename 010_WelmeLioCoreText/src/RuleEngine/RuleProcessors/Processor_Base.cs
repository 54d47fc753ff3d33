using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.TextFile;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Base rule processor - handler for a specific rule
    /// </summary>
    public class Processor_Base
    {
        /// <summary>The name of the processor</summary>
        private readonly string _strName = string.Empty;

        /// <summary> Construction is protected - only children can create new instances </summary>
        protected Processor_Base(Rule_Base rbBuild) { _strName = rbBuild.TypeName; }

        /// <summary>The name of the processor</summary>
        public string Name { get { return _strName; } }

        /// <summary>For rules that just match strings (i.e. don't change strings</summary>
        public virtual bool SupportsMatch()
        { return false; }
        /// <summary>
        /// Only meaningful when SupportsMatch returns true; the base never matches.
        /// </summary>
        public virtual bool IsMatch(string strSource)
        { return false; }

        /// <summary> Apply the Selected rules - to be overridden by each subclass </summary>
        /// <param name="fiFile">The file to process the names for</param>
        /// <param name="strSource">The name to process</param>
        /// <returns>The new name, with all rules applied</returns>
        public virtual string ProcessString(ProcessorContext fiFile, string strSource)
        { return string.Empty; }

        /// <summary>
        /// Entry point used inside the engine; subclasses override ProcessString rather than this
        /// method.
        /// </summary>
        internal string ApplyRule(ProcessorContext fiFile, string strFileName)
        {
            return ProcessString(fiFile, strFileName);
        }
    }
}
