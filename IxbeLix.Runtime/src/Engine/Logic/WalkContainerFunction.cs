using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic
{
	/// <summary>
	/// Walks a container in the ring of the running scope: the ring's fields that hold containers
	/// are walked, its calculated fields and logic are executed, and its agenda logic is queued.
	/// The work of each ring is fixed once, when the delegate is made.
	/// </summary>
	internal class WalkContainerFunction : Function
	{
		public static Guid FunctionId = FunctionIds.Execute.Containers.WalkContainerFunction;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
		{
			// Containers are only walked through the direct delegate.
			throw new NotSupportedException();
		}

		internal override bool SupportsDirectExecuteDelegate(IExecutableInfo info)
		{
			return true;
		}

		internal override ExecutionDelegate _MakeExecutableElementDirectDelegate(IExecutableInfo info, FunctionCompileContext compileContext)
		{
			var containerInfo = (IContainerInfo)info;
			var tasksByRing = new Dictionary<int, EngineExecuteTask[]>();

			foreach (var ringInfo in containerInfo.ContainerExecutionRings)
			{
				if (ringInfo.Container != containerInfo || tasksByRing.ContainsKey(ringInfo.RingNumber))
					continue;

				var tasks = new List<EngineExecuteTask>();
				foreach (var valueInfo in containerInfo.GetItemsToExecute(ringInfo.RingNumber))
				{
					// Fields that are not calculated are only walked, to reach the containers they
					// hold.
					var executableInfo = (IExecutableInfo)valueInfo;
					if (executableInfo.IsField && !executableInfo.IsCalculatedField)
					{
						tasks.Add(valueInfo.DataType.IsCollection
							? RuleEngine.EngineExecutionTasks.ExecuteCollectionField(compileContext, valueInfo)
							: RuleEngine.EngineExecutionTasks.ExecuteContainerField(compileContext, valueInfo));
					}
					else
					{
						tasks.Add(RuleEngine.EngineExecutionTasks.ExecutePrimitiveValue(compileContext, valueInfo));
					}
				}
				foreach (var valueInfo in containerInfo.GetItemsToAgenda(ringInfo.RingNumber))
				{
					tasks.Add(RuleEngine.EngineExecutionTasks.AddToAgenda(compileContext, valueInfo));
				}
				tasksByRing.Add(ringInfo.RingNumber, tasks.ToArray());
			}

			return new ContainerWalk(tasksByRing).Execute;
		}

		private sealed class ContainerWalk
		{
			private readonly Dictionary<int, EngineExecuteTask[]> _tasksByRing;

			public ContainerWalk(Dictionary<int, EngineExecuteTask[]> tasksByRing)
			{
				_tasksByRing = tasksByRing;
			}

			public bool Execute(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack)
			{
				EngineExecuteTask[] tasks;
				if (_tasksByRing.TryGetValue(scope.Ring, out tasks))
				{
					foreach (var task in tasks)
					{
						task.ExecuteDelegate(scope.Engine, container, task.ExecutableInfo, scope, frameId, valueStack);
					}
				}
				return true;
			}
		}
	}
}
