/*
 * Placeholder scope used before any rule or RuleSet runs: it has no root element, no RuleSet stack
 * and a new scope id, and the hooks it overrides do nothing.
 */
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Dependencies
{
    /// <summary>
    /// Represents the placeholder dependency scope before any rules or RuleSets are run/fired.
    /// </summary>
    internal sealed class IdleDependencyScope : DependencyScope
    {
        /// <summary>
        /// DependencyScope.Expressions builds one with a null engine and ring 0 just to take its
        /// RegisterInlineAssignment method.
        /// </summary>
        public IdleDependencyScope(RuleEngine idleEngine, int ring) : base(null, idleEngine, ring, null, System.Guid.NewGuid()) { }

        public override void AddCreatedContainer(StateContainer container) { }
        
        public override void PersistInFlightDependencies(long frameId, IValueStack valueStack) { }
        
        public override void AddValueDependency<T>(IStateElement source, T value) { }
        
        public override void BeginValueAssignment(IStateElement valueToBeAssigned) { }
        
        public override void EndValueAssignment(object assignedValue) { }
        
        public override void RegisterInlineAssignment(IStateElement valueToBeAssigned, object assignedValue) { }
        
        /// <summary>
        /// Overriding this skips the base check that halts the engine when an active RuleSet's
        /// container is removed.
        /// </summary>
        public override void OnContainerRemoved(StateContainer removedContainer, long frameId) { }
    }
}
