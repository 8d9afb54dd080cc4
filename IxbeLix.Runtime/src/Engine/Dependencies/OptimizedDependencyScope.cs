/*
 * Sequential scope created for each rule that owns its dependencies. When the rule ends, it calls
 * ProcessAutoRetractions and then ClearDependencies in place of the inherited EndExecute.
 */
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal sealed class OptimizedDependencyScope : SequentialDependencyScope
	{
		/// <summary>
		/// Processes temporary dependencies tracked by non-terminal rules. Implicitly retracts items if necessary.
		/// </summary>
		public OptimizedDependencyScope(IExecutableElement root, DependencyScope currentScope, bool participatesInImplicitRetraction) : base(root, currentScope, participatesInImplicitRetraction) {	}

		public override void EndExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack valueStack)
		{
			// The implicit-retraction setting came from CreateScopeAndStartExecute: true unless
			// the rule info is optimized and lets children own dependencies.
			ProcessAutoRetractions(frameId, valueStack);
			ClearDependencies();
		}
	}
}
