/*
 * Adds spaces where a run of a chosen character class meets characters of a paired reverse class.
 * The constructor copies the rule's class, specific characters and placement, then Initialize
 * builds up to two compiled regexes: one for the boundary before a run and one for the boundary
 * after it. ProcessString applies the before regex, runs the after regex on that result, then
 * trims.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	public class Processor_SpaceAdd : Processor_Base
	{
		private string _strSpecificChars;
		private Rule_SpaceAdd.CharacterClass _ccExpSource;
		private Rule_SpaceAdd.Placement _pExpWhere;
		private Regex _reExpandBefore;
		private Regex _reExpandAfter;

		public Processor_SpaceAdd (Rule_SpaceAdd rbBuild) :
		base (rbBuild)
		{
			_strSpecificChars = rbBuild.SpecificCharacters;
			_ccExpSource = rbBuild.ExpandSource;
			_pExpWhere = rbBuild.ExpandWhere;

			Initialize();
		}

		public override string ProcessString (ProcessorContext processorContext, string strSource)
		{
			// With Specific_Characters and no characters, the source is returned as it is, not
			// even trimmed.
			if (_ccExpSource == Rule_SpaceAdd.CharacterClass.Specific_Characters && string.IsNullOrEmpty(_strSpecificChars) )
			{// We haven't specified a class of characters, so do nothing.
				return strSource;
			}

			string strResult = strSource;
			if (_reExpandBefore != null)
			{
				// With Numbers, "ab12cd" becomes "ab 12cd" here.
				strResult = _reExpandBefore.Replace(strResult, "${pre} ${char}");
			}
			if (_reExpandAfter != null)
			{
				// Continuing the example, "ab 12cd" becomes "ab 12 cd".
				strResult = _reExpandAfter.Replace(strResult, "${char} ${pst}");
			}
			// Trim also strips any leading or trailing whitespace already in the source.
			return strResult.Trim();
		}

		private void Initialize ()
		{
			StringBuilder sbBuilder = new StringBuilder();
			string strCharacters = string.Empty;
			string strReverse = string.Empty;
			// Only a reverse-class neighbour triggers a space; for Letters that is digits only, so
			// punctuation beside letters gets none.
			switch (_ccExpSource)
			{
			case Rule_SpaceAdd.CharacterClass.Capital_Letters:
				strCharacters = @"[A-Z]";
				strReverse = @"[a-z0-9]";
				break;
			case Rule_SpaceAdd.CharacterClass.Letters:
				strCharacters = @"[A-Za-z]";
				strReverse = @"[0-9]";
				break;
			case Rule_SpaceAdd.CharacterClass.Lower_Letters:
				strCharacters = @"[a-z]";
				strReverse = @"[A-Z0-9]";
				break;
			case Rule_SpaceAdd.CharacterClass.Numbers:
				strCharacters = @"[0-9]";
				strReverse = @"[A-Za-z]";
				break;
			case Rule_SpaceAdd.CharacterClass.Punctuation:
				strCharacters = @"[^A-Za-z0-9\s]";
				strReverse = @"[A-Za-z0-9]";
				break;
			case Rule_SpaceAdd.CharacterClass.Specific_Characters:
				strCharacters = @"["+_strSpecificChars.EscapeRegex()+"]";
				strReverse = @"[^"+_strSpecificChars.EscapeRegex()+"]";
				break;
			}
			// Placement other than After builds the before regex, and other than Before builds the
			// after one, so any other value builds both.
			if (_pExpWhere != Rule_SpaceAdd.Placement.After)
			{
				sbBuilder.Length = 0;
				sbBuilder.Append(@"(?<pre>");
				sbBuilder.Append(strReverse);
				sbBuilder.Append(@")");
				sbBuilder.Append(@"(?<char>");
				sbBuilder.Append(strCharacters);
				// The greedy run gives one space per run, not one per character.
				sbBuilder.Append(@"+)");
				_reExpandBefore = new Regex(sbBuilder.ToString(), RegexOptions.Compiled | RegexOptions.Singleline);
			}
			if (_pExpWhere != Rule_SpaceAdd.Placement.Before)
			{
				sbBuilder.Length = 0;
				sbBuilder.Append(@"(?<char>");
				sbBuilder.Append(strCharacters);
				sbBuilder.Append(@"+)");
				sbBuilder.Append(@"(?<pst>");
				sbBuilder.Append(strReverse);
				sbBuilder.Append(@")");
				_reExpandAfter = new Regex(sbBuilder.ToString(), RegexOptions.Compiled | RegexOptions.Singleline);
			}
		}
	}
}
