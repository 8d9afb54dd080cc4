/*
 * Procedure scope that can swap the engine's log and trace consumers for its lifetime: the
 * constructor saves the current ones and installs those given, and Dispose puts the saved ones
 * back. The swap changes the shared engine, so the scope must be disposed. Nested scopes disposed
 * out of creation order leave an inner scope's consumer installed.
 */
using IxbeLix.Runtime.Engine.Instrumentation;

namespace IxbeLix.Runtime.Engine.Dependencies
{
    internal sealed class NoDepsDependencyScope : ProcedureDependencyScope
    {
        private readonly IExecutionLogConsumer _originalLogConsumer;
        private readonly IExecutionTraceConsumer _originalTraceConsumer;

        private NoDepsDependencyScope(RuleEngine engine, int ring, IExecutionLogConsumer logConsumer, IExecutionTraceConsumer traceConsumer)
            : base(engine, ring)
        {
            // A null argument leaves the engine's consumer in place and the saved field null, so
            // Dispose does not touch it.
            if (logConsumer != null)
            {
                _originalLogConsumer = Engine.LogConsumer;
                Engine.LogConsumer = logConsumer;
            }

            if (traceConsumer != null)
            {
                _originalTraceConsumer = Engine.TraceConsumer;
                Engine.TraceConsumer = traceConsumer;
            }
        }

        public static DependencyScope CreateNoDepsScope(RuleEngine engine, int ring)
        {
            return new NoDepsDependencyScope(engine, ring, null, null);
        }

        public static DependencyScope CreateNoLogNoTraceNoDepsScope(RuleEngine engine, int ring, IExecutionLogConsumer logConsumer, IExecutionTraceConsumer traceConsumer)
        {
            return new NoDepsDependencyScope(engine, ring, logConsumer, traceConsumer);
        }

        public override void Dispose()
        {
            if (_originalLogConsumer != null)
            {
                Engine.LogConsumer = _originalLogConsumer;
            }

            if (_originalTraceConsumer != null)
            {
                Engine.TraceConsumer = _originalTraceConsumer;
            }
        }
    }
}
