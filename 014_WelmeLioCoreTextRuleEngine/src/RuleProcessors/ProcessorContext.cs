/*
 * Keeps one position counter that starts at -1. Callers advance it with Increment or set it with
 * MoveTo, and read it through Index. Processor_DateTimeAdd multiplies its step by this index.
 */
namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /////////////////////////////////////////////////////

    public class ProcessorContext
    {
        #region Variables

        /////////////////////////////////////////////////////

        private int _intCurrentIndex = -1;

        #endregion

        #region Properties

        /////////////////////////////////////////////////////

        public int Index
        {
            get { return _intCurrentIndex; }
        }

        #endregion

        #region Constructors

        /////////////////////////////////////////////////////

        public ProcessorContext()
        {
        }

        #endregion

        #region Methods

        /////////////////////////////////////////////////////

        public void Increment()
        {
            // Starting from -1, one call before the first item gives index 0.
            _intCurrentIndex++;
        }

        /////////////////////////////////////////////////////

        public void MoveTo(int intIndex)
        {
            // Stores the value as given, with no range check, so negative values are kept too.
            _intCurrentIndex = intIndex;
        }

        #endregion
    }
}
