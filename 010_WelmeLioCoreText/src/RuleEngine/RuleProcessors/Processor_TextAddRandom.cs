/*
 * Builds a random string from up to four weighted character pools and hands it to an
 * AddTextAction, which places it relative to the source text. The constructor copies the length
 * limits, padding, position and pool weights from the rule once, so later changes to the rule do
 * not reach an existing processor. ProcessString reuses one StringBuilder per instance: it fills
 * it to a random length, may wrap it in padding, and empties it before returning.
 */
using System;
using System.Text;

using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	public class Processor_TextAddRandom : Processor_Base
	{
		private const String PASSWORD_CHARS_LCASE = "abcdefgijkmnopqrstwxyz";
		private const String PASSWORD_CHARS_UCASE = "ABCDEFGHJKLMNPQRSTWXYZ";
		private const String PASSWORD_CHARS_NUMERIC = "0123456789";
		private const String PASSWORD_CHARS_SPECIAL = "*$-+?_&=!%{}/";

		private readonly Int32 _intMinLength;
		private readonly Int32 _intMaxLength;
		private readonly String _strTextPadding;
		private readonly AddTextAction _ataAdd;

		private readonly Int32 _intTotalWeight;
		private readonly Random _randGen = new Random((Int32)DateTime.Now.Ticks);

		private readonly StringBuilder _sbBuffer = new StringBuilder();

		/// <summary>
		/// Weights are held in the order upper case, lower case, numbers, punctuation. A pool the
		/// rule leaves out gets weight 0 and is never picked.
		/// </summary>
		private readonly Int32[] _aintWeights = new Int32[4];

		public Processor_TextAddRandom(Rule_TextAddRandom rbBuild)
			: base(rbBuild)
		{
			_intMinLength = rbBuild.MinLength;
			_intMaxLength = rbBuild.MaxLength;
			_strTextPadding = rbBuild.TextPadding;

			_ataAdd = new AddTextAction(rbBuild.Position);

			_aintWeights[0] = (rbBuild.IncludeCharactersUpper) ? rbBuild.CharactersWeightUpper : 0;
			_aintWeights[1] = (rbBuild.IncludeCharactersLower) ? rbBuild.CharactersWeightLower : 0;
			_aintWeights[2] = (rbBuild.IncludeNumbers) ? rbBuild.NumbersWeight : 0;
			_aintWeights[3] = (rbBuild.IncludePunctuation) ? rbBuild.PunctuationWeight : 0;

			_intTotalWeight = _aintWeights[0] + _aintWeights[1] + _aintWeights[2] + _aintWeights[3];
		}

		public override String ProcessString(ProcessorContext processorContext, String strSource)
		{
			String strMatch = String.Empty;

			// Next(n) returns 0 through n-1, so the length runs from MinLength to MaxLength - 1.
			// When the two limits are equal, the length is exactly MinLength.
			Int32 intLength = _intMinLength + _randGen.Next(_intMaxLength - _intMinLength);
			while (_sbBuffer.Length < intLength)
			{
				Int32 intValue = (Int32)(_randGen.NextDouble() * _intTotalWeight);

				Int32 intIndex;
				// This walks the cumulative weights. With weights 3,1,0,2 and a draw of 4: it
				// passes 3 (leaving 1), passes 1 (leaving 0), passes 0, then 0 < 2 picks
				// punctuation. If every weight is 0, the loop ends at 4 and the default case uses
				// upper case.
				for (intIndex = 0; intIndex < _aintWeights.Length; intIndex++)
				{
					if (intValue < _aintWeights[intIndex])
						break;

					intValue -= _aintWeights[intIndex];
				}

				String strChars;
				switch (intIndex)
				{
				case 0: strChars = PASSWORD_CHARS_UCASE; break;
				case 1: strChars = PASSWORD_CHARS_LCASE; break;
				case 2: strChars = PASSWORD_CHARS_NUMERIC; break;
				case 3: strChars = PASSWORD_CHARS_SPECIAL; break;
				default: strChars = PASSWORD_CHARS_UCASE; break;
				}

				_sbBuffer.Append(strChars[_randGen.Next(0, strChars.Length)]);
			}

			switch (_ataAdd.TextAction)
			{
			case AddTextAction.Action.AddFront:
			case AddTextAction.Action.AddEnd:
				// Padding is added only on a side where AddTextAction reports that the new text
				// will not sit at the edge of the source.
				if (!_ataAdd.IsAtStart(strSource, _sbBuffer.Length))
					_sbBuffer.Insert(0, _strTextPadding);

				if (!_ataAdd.IsAtEnd(strSource, _sbBuffer.Length))
					_sbBuffer.Append(_strTextPadding);

				break;
			}

			strMatch = _sbBuffer.ToString();
			// The buffer must be cleared here, because the while loop above continues from
			// whatever the buffer already holds.
			_sbBuffer.Length = 0;
			return _ataAdd.Process(strSource, strMatch);
		}
	}
}
