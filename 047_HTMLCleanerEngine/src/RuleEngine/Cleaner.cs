using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace HTMLCleaner.Engine.RuleEngine
{
    /// <summary>
    /// A cleaner: the element rules and text rules applied to a parsed page, and the formatting
    /// options of its output. Stored as a .cleaner file in plain JSON.
    /// </summary>
    public class Cleaner
    {
        public string Name { get; set; }

        public FormattingOptions FormattingOptions { get; set; } = new FormattingOptions();

        public List<ElementRule> ElementRules { get; set; } = new List<ElementRule>();

        public List<Rule_TextReplace> TextRules { get; set; } = new List<Rule_TextReplace>();

        /// <summary>
        /// Builds the processor from the rules as they are now; later rule changes need a new one.
        /// </summary>
        public CleanerProcessor GetProcessor()
        {
            return new CleanerProcessor(this);
        }

        public static Cleaner FromFile(string strFileName)
        {
            using (var textReader = new StreamReader(strFileName, Encoding.UTF8, true))
            {
                return JSON.DecodeFrom<Cleaner>(textReader) ?? throw new InvalidDataException("'" + strFileName + "' is not a cleaner");
            }
        }

        public static void ToFile(string strFileName, Cleaner cleaner)
        {
            using (var textWriter = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                JSON.EncodeToFormated(cleaner, textWriter, new OutputOptions { UseExtensions = false });
            }
        }
    }
}
