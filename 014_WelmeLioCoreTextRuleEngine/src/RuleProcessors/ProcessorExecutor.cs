/*
 * Builds an ordered chain of processors from a rule collection and runs it over a shared context.
 * The constructor walks the rules in collection order and skips disabled rules and rules whose
 * GetProcessor returns null, so Count can be smaller than the rule count. Execute starts from an
 * empty string and feeds each processor's output into the next one. Later processors therefore see
 * earlier results, and the last processor decides the returned text.
 */
namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    using System.Collections.Generic;
    using WelmeLio.Core.Text.Extensions;

    /////////////////////////////////////////////////////

    /// <summary>A list of Processor_Base objects to be called</summary>
    public class ProcessorExecutor
    {
        #region Variables

        /////////////////////////////////////////////////////

        private readonly List<Processor_Base> _lstProcessors = new List<Processor_Base>();

        #endregion

        #region Constructors

        /////////////////////////////////////////////////////

        internal ProcessorExecutor(RuleCollection rcRules)
        {
            for (int intLoop = 0; intLoop < rcRules.Count; intLoop++)
            {
                Rules.Rule_Base rrRule = rcRules[intLoop];
                if (rrRule.Enabled)
                {
                    Processor_Base pbProcessor = rrRule.GetProcessor();
                    if (pbProcessor != null)
                    {
                        _lstProcessors.Add(pbProcessor);
                    }
                }
            }
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return _lstProcessors.Count; }
        }

        /////////////////////////////////////////////////////

        public Processor_Base this[int intIndex]
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the underlying
            // List.
            get { return _lstProcessors[intIndex]; }
        }

        #endregion

        #region Methods

        /////////////////////////////////////////////////////

        public bool IsEmpty()
        {
            return _lstProcessors.Count == 0;
        }

        /////////////////////////////////////////////////////

        public string Execute(ProcessorContext fiFile)
        {
            // The chain is seeded with empty text, so with no processors the result is empty and
            // the first processor always receives an empty source.
            string strReturn = string.Empty;
            for (int intLoop = 0; intLoop < _lstProcessors.Count; intLoop++)
            {
                // Every processor gets the same context object, and Execute never moves its index
                // itself.
                strReturn = _lstProcessors[intLoop].ApplyRule(fiFile, strReturn);
            }

            return strReturn;
        }

        #endregion
    }
}
