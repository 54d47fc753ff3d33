using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace DataApp.Shared.Engine.DataCleanContext
{
    /// <summary>
    /// Context handed to the clean processors of one table; Index is the row being processed.
    /// </summary>
    public class ProcessorContextDirect : ProcessorContext
    {
    }
}
