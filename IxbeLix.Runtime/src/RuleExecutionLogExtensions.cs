/*
 * Extension entry point that wraps any RuleExecutionLog, even null, in that debug text view.
 */
namespace IxbeLix.Runtime
{
    internal static class RuleExecutionLogExtensions
    {
        internal static RuleExecutionLogDebug Debug( this RuleExecutionLog ruleExecutionLog )
        {
            return new RuleExecutionLogDebug( ruleExecutionLog );
        }
    }
}
