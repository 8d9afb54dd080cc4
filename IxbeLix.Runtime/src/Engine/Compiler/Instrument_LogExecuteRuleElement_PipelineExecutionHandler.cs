using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Compiler
{
	/// <summary>
	/// Wraps an already compiled execution delegate so the element's execution-log entry is
	/// written before it runs, as the expression form of InstrumentExecutableElement does.
	/// </summary>
	internal sealed class Instrument_LogExecuteRuleElement_PipelineExecutionHandler
	{
		private readonly ExecutionDelegate _elementExecute;
		private readonly IExecutableInfo _executableInfo;

		public Instrument_LogExecuteRuleElement_PipelineExecutionHandler(ExecutionDelegate elementExecute, IExecutableInfo executableInfo)
		{
			_elementExecute = elementExecute;
			_executableInfo = executableInfo;
		}

		public bool Execute(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			scope.Engine.Instrument_LogExecuteRuleElement(container, _executableInfo);

			return _elementExecute(container, scope, frameId, valueStack);
		}
	}
}
