/*
 * Renders a rule execution log as debug text, one line per message in AllMessages order, using
 * each message's own ToString.
 */
using System.Text;

namespace IxbeLix.Runtime
{
    internal class RuleExecutionLogDebug
    {
        private readonly RuleExecutionLog _executionLog;
        public RuleExecutionLogDebug(RuleExecutionLog executionLog)
        {
            _executionLog = executionLog;
        }
        internal string LogDebugTable
        {
            get
            {
                // A null log yields a fixed text instead of throwing.
                if( _executionLog == null )
                {
                    return "Execution log is null";
                }
                var result = new StringBuilder();
                foreach( var message in _executionLog.AllMessages )
                {
                    result.AppendLine( message.ToString() );
                }
                return result.ToString();
            }
        }
    }
}
