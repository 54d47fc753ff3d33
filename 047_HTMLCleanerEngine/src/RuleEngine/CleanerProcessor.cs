using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace HTMLCleaner.Engine.RuleEngine
{
    /// <summary>
    /// The compiled form of a cleaner: tag lookups for the element rules and the 014 processors of
    /// its enabled text rules.
    /// </summary>
    public class CleanerProcessor
    {
        private const string AllNames = "*";
        private static readonly char[] s_separators = { ' ', ',', ';', '\t', '\r', '\n' };

        private readonly Dictionary<string, ElementAction> _dictActions = new Dictionary<string, ElementAction>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<string>> _dictAttributes = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Processor_Base> _listTextProcessors = new List<Processor_Base>();
        private readonly ProcessorContext _processorContext = new ProcessorContext();
        private readonly FormattingOptions _formattingOptions;

        public CleanerProcessor(Cleaner cleaner)
        {
            _formattingOptions = cleaner.FormattingOptions ?? new FormattingOptions();

            foreach (var elementRule in cleaner.ElementRules ?? new List<ElementRule>())
            {
                if (!elementRule.Enabled) continue;

                var attributes = SplitNames(elementRule.RemoveAttributes);

                foreach (var tagName in SplitNames(elementRule.Tags))
                {
                    // The first enabled rule naming a tag decides its action; attributes add up.
                    if (!_dictActions.ContainsKey(tagName)) _dictActions.Add(tagName, elementRule.Action);

                    if (attributes.Length == 0) continue;

                    if (!_dictAttributes.TryGetValue(tagName, out var listAttributes))
                    {
                        listAttributes = new List<string>();
                        _dictAttributes.Add(tagName, listAttributes);
                    }
                    listAttributes.AddRange(attributes);
                }
            }

            if (cleaner.TextRules != null)
            {
                foreach (var textRule in cleaner.TextRules)
                {
                    // GetProcessor gives null for a disabled rule.
                    var processor = textRule.GetProcessor();
                    if (processor != null) _listTextProcessors.Add(processor);
                }
            }
        }

        public FormattingOptions FormattingOptions
        {
            get { return _formattingOptions; }
        }

        public ElementAction GetAction(string strTagName)
        {
            if (_dictActions.TryGetValue(strTagName ?? string.Empty, out var elementAction)) return elementAction;
            if (_dictActions.TryGetValue(AllNames, out elementAction)) return elementAction;

            return ElementAction.Keep;
        }

        /// <summary>
        /// The attribute names to take off this tag; "*" stands for all of them.
        /// </summary>
        public IEnumerable<string> GetRemovedAttributes(string strTagName)
        {
            if (_dictAttributes.TryGetValue(strTagName ?? string.Empty, out var listAttributes))
            {
                foreach (var attribute in listAttributes) yield return attribute;
            }

            if (_dictAttributes.TryGetValue(AllNames, out listAttributes))
            {
                foreach (var attribute in listAttributes) yield return attribute;
            }
        }

        public bool HasTextRules()
        {
            return _listTextProcessors.Count > 0;
        }

        public string ProcessText(string strText)
        {
            foreach (var processor in _listTextProcessors)
            {
                strText = processor.ProcessString(_processorContext, strText);
            }

            return strText;
        }

        private static string[] SplitNames(string strNames)
        {
            if (string.IsNullOrEmpty(strNames)) return new string[0];

            return strNames.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
