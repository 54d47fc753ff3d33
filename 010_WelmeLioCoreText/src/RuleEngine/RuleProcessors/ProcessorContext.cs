using System;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Represents the context of a set of processors
    /// </summary>
    public class ProcessorContext
    {
        #region Private Fields

        /// <summary>
        /// Starts at -1 so the first Increment yields index 0.
        /// </summary>
        private int _intCurrentIndex = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for ProcessorContext
        /// </summary>
        public ProcessorContext(){ }

        #endregion

        #region Public Properties

        /// <summary>
        /// Current index in the processors
        /// </summary>
        public int Index
        {
            // Processors multiply this index by their step, so it counts items, not processors.
            get { return _intCurrentIndex; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Increments the index
        /// </summary>
        public void Increment()
        {
            _intCurrentIndex++;
        }

        /// <summary>
        /// Moves the current file information to a given index in the processsors
        /// </summary>
        /// <param name="intIndex">Index of the processor</param>
        public void MoveTo(int intIndex)
        {
            _intCurrentIndex = intIndex;
        }

        #endregion
    }
}
