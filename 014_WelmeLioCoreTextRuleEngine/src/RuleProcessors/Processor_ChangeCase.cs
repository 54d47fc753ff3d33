/*
 * Changes the letter case of the incoming text using the CaseChange value captured from its rule
 * at construction. Upper and Lower call the string methods, which use the current culture.
 * Sentence, Title and Capitalise delegate to the Format helpers, and any other enum value yields
 * empty text.
 */
namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    using System;
    using WelmeLio.Core.Text.Extensions;
    using WelmeLio.Core.Text.RuleEngine.Rules;

    /////////////////////////////////////////////////////

    /// <summary>A processor that changes the case of text</summary>
    /// <seealso cref="WelmeLio.Core.Text.RuleEngine.RuleProcessors.Processor_Base" />
    public class Processor_ChangeCase
        : Processor_Base
    {
        #region Variables

        /////////////////////////////////////////////////////

        private readonly Rule_ChangeCase.CaseChange _ccNewCase = Rule_ChangeCase.CaseChange.Title;

        #endregion

        #region Constructors

        /////////////////////////////////////////////////////

        public Processor_ChangeCase(Rule_ChangeCase rbBuild)
            : base(rbBuild)
        {
            // Replaces the Title default with the rule's setting; the field is readonly, so the
            // mode is fixed for this processor's life.
            _ccNewCase = rbBuild.NewCase;
        }

        #endregion

        #region Methods

        /////////////////////////////////////////////////////

        /// <summary>Changes the case of the text</summary>
        /// <param name="processorContext">The current processing context</param>
        /// <param name="strSource">The current value to process</param>
        /// <returns>The text in its new case</returns>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // The Upper and Lower branches dereference strSource, so a null input throws
            // NullReferenceException there.
            switch (_ccNewCase)
            {
                case Rule_ChangeCase.CaseChange.Upper:
                    return strSource.ToUpper();

                case Rule_ChangeCase.CaseChange.Lower:
                    return strSource.ToLower();

                case Rule_ChangeCase.CaseChange.Sentence:
                    return Format.CaseSentence(strSource);

                case Rule_ChangeCase.CaseChange.Title:
                    return Format.CaseTitle(strSource);

                case Rule_ChangeCase.CaseChange.Capitalise:
                    return Format.CaseCapitalise(strSource);

                default:
                    // A case value outside the listed members, such as an integer cast to the
                    // enum, discards the input and returns empty text.
                    return string.Empty;
            }
        }

        #endregion
    }
}
