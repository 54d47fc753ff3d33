using WelmeLio.Core.Text.RuleEngine;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	/// <summary>
	/// This class adds text to a string.
	/// </summary>
	/// <remarks>
	/// Created: 10/04/2012.	Last Edit: 10/04/2012.
	/// </remarks>
	public class Processor_TextAdd : Processor_Base
	{
		private string _strText;
		private AddTextAction _ataAdd;

		public Processor_TextAdd (Rule_TextAdd rbBuild) :
		base (rbBuild)
		{
			_strText = rbBuild.Text;
			// Text and position are copied at creation, so later changes to the rule do not affect
			// this processor.
			_ataAdd = new AddTextAction(rbBuild.Position);
		}

		public override string ProcessString (ProcessorContext processorContext, string strSource)
		{
			return _ataAdd.Process(strSource, _strText);
		}
	}
}
