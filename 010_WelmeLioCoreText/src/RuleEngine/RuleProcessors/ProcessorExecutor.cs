using WelmeLio.Core.Text.RuleEngine.Rules;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Class that turns a set of Rule_Base objects into Processor_Base objects for a file
    /// </summary>
    public class ProcessorExecutor
    {
        #region Private Fields

        private readonly List<Processor_Base> _lstProcessors = new List<Processor_Base>();

        #endregion

        #region Internal Constructor

        /// <summary>
        /// Internal constructor
        /// </summary>
        internal ProcessorExecutor(RuleCollection rcRules)
        {
            for (int intIndex = 0; intIndex < rcRules.Count; ++intIndex)
            {
                Rule_Base rbCurrent = rcRules[intIndex];
                // Disabled rules and rules that yield no processor are skipped, so indexes here
                // need not match rule indexes.
                if (rbCurrent.Enabled)
                {
                    Processor_Base pbCurrent = rbCurrent.GetProcessor();
                    if (pbCurrent != null)
                    {
                        _lstProcessors.Add(pbCurrent);
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Total number of processors
        /// </summary>
        public int Count
        {
            get { return _lstProcessors.Count; }
        }

        /// <summary>
        /// Array access for processors
        /// </summary>
        /// <param name="intIndex">Index</param>
        public Processor_Base this[int intIndex]
        {
            get { return _lstProcessors[intIndex]; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true if and only if there are not processors
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return _lstProcessors.Count == 0;
        }

        /// <summary>
        /// Executes the processors
        /// </summary>
        /// <param name="fiFile">Information about the file</param>
        /// <returns>Result string</returns>
        public string Execute(ProcessorContext fiFile)
        {
            // Each processor receives the previous one's output, so order matters; the chain
            // starts from an empty string.
            string strReturn = string.Empty;
            for (int i = 0; i < _lstProcessors.Count; ++i)
            {
                strReturn = _lstProcessors[i].ApplyRule(fiFile, strReturn);
            }
            return strReturn;
        }

        #endregion
    }
}
