/*
 * Declares hooks that bracket an assignment for dependency tracking, or record an assignment from
 * an external result.
 */
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.State.Elements
{
	internal interface IAssignableElement
	{
		void BeginAssignmentDependency(DependencyScope scope, long frameId);
		void EndAssignmentDependency(object assignedValue, DependencyScope scope, long frameId);
		void RegisterAssignmentFromExternalResult(DependencyScope scope, long frameId);
	}
}
