/*
 * Immutable pair of an execution delegate and the IValueInfo it runs for, set once in the
 * constructor and exposed through readonly fields.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine
{
	internal class EngineExecuteTask
	{
		readonly public Action<RuleEngine, StateContainer, IValueInfo, DependencyScope, long, IValueStack> ExecuteDelegate;
		readonly public IValueInfo ExecutableInfo;

		internal EngineExecuteTask(
			Action<RuleEngine, StateContainer, IValueInfo, DependencyScope, long, IValueStack> executeDelegate,
			IValueInfo executableInfo)
		{
			this.ExecuteDelegate = executeDelegate;
			this.ExecutableInfo = executableInfo;
		}
	}
}
