/*
 * Inserts a running number into each string. The constructor copies the rule's start, step, zero
 * padding, text padding and position, then builds a format string once. Each ProcessString call
 * formats the number for the context index and hands it to AddTextAction.
 */
using System;
using System.Text;

using WelmeLio.Core.Text.RuleEngine;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	/// <summary>
	/// This class adds a running number to a string.
	/// </summary>
	/// <remarks>
	/// Created: 10/04/2012.	Last Edit: 10/04/2012.
	/// </remarks>
	public class Processor_NumbersAdd : Processor_Base
	{
		private readonly int _nStart;
		private readonly int _nStep;
		private readonly int _nZeroPadding;
		private readonly string _strTextPadding;
		private readonly AddTextAction _ataAdd;
		private readonly StringBuilder _sbBuffer = new StringBuilder();
		private string _strFormat;

		public Processor_NumbersAdd (Rule_NumbersAdd rbBuild) :
		base (rbBuild)
		{
			_nStart = rbBuild.Start;
			_nStep = rbBuild.Step;
			_nZeroPadding = rbBuild.ZeroPadding;
			_strTextPadding = rbBuild.TextPadding;
			_ataAdd = new AddTextAction(rbBuild.Position);

			Initialize();
		}

		public override string ProcessString (ProcessorContext processorContext, string strSource)
		{
			// The number grows linearly with the context index: Start 1 and Step 2 at Index 3 give
			// 1 + 2*3 = 7.
			int nNumber = _nStart + (_nStep * processorContext.Index);

			_sbBuffer.Length = 0;
			_sbBuffer.AppendFormat(_strFormat, nNumber);
			switch (_ataAdd.TextAction)
			{
			case AddTextAction.Action.AddFront:
			case AddTextAction.Action.AddEnd:
				// For front and end positions, text padding goes on whichever side AddTextAction
				// does not report as the string's start or end; other actions get no padding.
				if (!_ataAdd.IsAtStart(strSource, _sbBuffer.Length))
				{
					_sbBuffer.Insert(0, _strTextPadding);
				}
				if (!_ataAdd.IsAtEnd(strSource, _sbBuffer.Length))
				{
					_sbBuffer.Append(_strTextPadding);
				}
				break;
			}

			return _ataAdd.Process(strSource, _sbBuffer.ToString());
		}

		private void Initialize ()
		{
			_sbBuffer.Length = 0;
			_sbBuffer.Append(@"{0");
			if (_nZeroPadding > 0)
			{
				_sbBuffer.Append(@":");
				// ZeroPadding+1 zeros are written, so ZeroPadding 2 builds {0:000} and 7 formats
				// as 007; zero or less leaves a plain {0}.
				_sbBuffer.Append('0', _nZeroPadding+1);
			}
			_sbBuffer.Append(@"}");
			_strFormat = _sbBuffer.ToString();
		}
	}
}
