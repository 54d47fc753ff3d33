/*
 * Base class for rule processors. It copies the building rule's TypeName into Name and supplies
 * defaults that match nothing and produce empty text. Derived processors override ProcessString.
 * ApplyRule is the internal entry point that ProcessorExecutor calls, and it passes straight
 * through to ProcessString.
 */
namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    using WelmeLio.Core.Text.RuleEngine.Rules;

    /////////////////////////////////////////////////////

    /// <summary>The processor base object for all processors to inherit from</summary>
    public class Processor_Base
    {
        #region Variables

        /////////////////////////////////////////////////////

        private readonly string _strName = string.Empty;

        #endregion

        #region Properties

        /////////////////////////////////////////////////////

        public string Name
        {
            get { return _strName; }
        }

        #endregion

        #region Constructors

        /////////////////////////////////////////////////////

        protected Processor_Base(Rules.Rule_Base rbBuild)
        {
            // The name is copied once here, so a later change in the rule's TypeName, such as
            // Rule_TextReplace switching between Find Text and Replace Text, does not reach an
            // existing processor.
            _strName = rbBuild.TypeName;
        }

        #endregion

        #region Methods

        /////////////////////////////////////////////////////

        public virtual bool SupportsMatch()
        {
            // Defaults to false, matching the base IsMatch, which also never reports a match.
            return false;
        }

        /////////////////////////////////////////////////////

        /// <summary>Is matching</summary>
        /// <param name="strSource">The text to test</param>
        /// <returns>True if match</returns>
        public virtual bool IsMatch(string strSource)
        {
            return false;
        }

        /////////////////////////////////////////////////////

        public virtual string ProcessString(ProcessorContext fiFile, string strSource)
        {
            // A subclass that does not override this turns the running text into empty text when
            // it runs in an executor chain.
            return string.Empty;
        }

        /////////////////////////////////////////////////////

        internal string ApplyRule(ProcessorContext fiFile, string strFileName)
        {
            // strFileName receives the running text passed along by ProcessorExecutor.Execute, not
            // necessarily a file name.
            return ProcessString(fiFile, strFileName);
        }

        #endregion
    }
}
