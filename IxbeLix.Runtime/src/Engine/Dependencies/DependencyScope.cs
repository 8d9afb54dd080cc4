using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	/// <summary>
	/// Base scope: keeps the stack of active RuleSets and offers no-op hooks that the tracking
	/// scopes override.
	/// </summary>
	internal abstract class DependencyScope : IDisposable
	{
		public readonly IExecutableElement RootExecutableElement;
		public readonly RuleEngine Engine;
		public readonly int Ring;
		public readonly Guid ScopeId;
		public Stack<IStateElement> RuleSetStack;

		protected DependencyScope(IExecutableElement root, RuleEngine engine, int ring, Stack<IStateElement> ruleSetStack, Guid scopeId)
		{
			RootExecutableElement = root;
			Engine = engine;
			Ring = ring;
			RuleSetStack = ruleSetStack;
			ScopeId = scopeId;
		}

		public IRuleSetInfo CurrentRuleSetInfo
		{
			get
			{
				// A null or empty stack means no RuleSet is running, so this returns null instead
				// of throwing.
				return (RuleSetStack == null || RuleSetStack.Count == 0)
					? null
					: (IRuleSetInfo) RuleSetStack.Peek().ElementInfo;
			}
		}

		public DependencyScope CreateNoDepsScope()
		{
			return new ProcedureDependencyScope(this);
		}

		public DependencyScope CreateNoLogNoTraceNoDepsScope(int ring, IExecutionLogConsumer logConsumer, IExecutionTraceConsumer traceConsumer)
		{
			return NoDepsDependencyScope.CreateNoLogNoTraceNoDepsScope(Engine, ring, logConsumer, traceConsumer);
		}

		/// <summary>
		/// Picks the scope for an element: non-owners reuse the current scope, while owning
		/// RuleSets, calculated fields and rules each get a new one.
		/// </summary>
		public static DependencyScope CreateScopeAndStartExecute(IExecutableElement element, DependencyScope currentScope, long frameId, IValueStack valueStack)
		{
			var info = element.ExecutableInfo;
			if (info.DependencyOwner == false)
			{
				// either a regular execution scope (for conditions, etc.) or an ancestor RuleSet scope; 
				// isolated RuleSet scopes are created through the conditional cases below, 
				// with the ancestor RuleSet scope preserved in the RuleSetStack;
				// the state of the ancestor RuleSetStack has been verified by this point and can be safely ignored for the 
				// remainder of the RuleSet's execution
				if (info.IsRuleSet)
				{
					// A non-owning RuleSet still pushes itself onto the shared RuleSetStack so
					// that EndExecute can pop it later.
					currentScope.StartExecute(info, element.Container, frameId, valueStack);
				}
				return currentScope;
			}

			if (info.IsRuleSet)
			{
				var scope = new SequentialDependencyScope(element, currentScope, true);
				scope.StartExecute(info, element.Container, frameId, valueStack);
				return scope;
			}

			if (info.IsCalculatedField)
			{
				return new CalculationDependencyScope(element, currentScope);
			}

			// this is a rule; if this is dependency optimized, create a scope that maintains its
			// children as a simple list of non-hierarchical dependencies
			var optRule = info as IOptimizedRuleInfo;
			// Rules without optimization info count as taking part in implicit retraction;
			// optimized ones take part only when their children cannot own dependencies.
			var participatesInImplicitRetraction = optRule == null || optRule.ChildrenCanOwnDependencies == false;
			currentScope = new OptimizedDependencyScope(element, currentScope, participatesInImplicitRetraction);
			currentScope.StartExecute(info, element.Container, frameId, valueStack);
			return currentScope;
		}

		public virtual void StartExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack stack)
		{
			if (executableInfo.IsRuleSet)
			{
				// add the RuleSetInfo as our Current Stack
				if (RuleSetStack == null)
				{
					// The stack is created lazily because scopes such as idle and procedure scopes
					// can start with a null stack.
					RuleSetStack = new Stack<IStateElement>();
				}

				RuleSetStack.Push(parentContainer.GetElementByOrdinal(((IValueInfo)executableInfo).ElementOrdinal));
			}
		}

		public virtual void EndExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack valueStack)
		{
			if (!executableInfo.IsRuleSet)
			{
				return;
			}

			// Transient containers are disconnected before the pop, while this RuleSet is still on
			// the stack.
			DisconnectTransientStateFromRuleSet(parentContainer, (IRuleSetInfo)executableInfo, frameId);

			// Every EndExecute for a RuleSet must match an earlier StartExecute push, or the pop
			// throws on an empty stack.
			RuleSetStack.Pop();

			if (executableInfo.DependencyOwner)
			{
				PersistInFlightDependencies(frameId, valueStack);
			}
		}

		public virtual void AddRetractableLogicElement(IStateElement element)
		{
			// this method is not relevant to this base type
			// but is required by optimized dependency scopes
		}

		public virtual void AddCreatedContainer(StateContainer container)
		{
			// this method is not relevant to this base type
			// but is required by optimized and idle dependency scopes
		}

		public virtual void AddValueDependency<T>(IStateElement element, T value)
		{
			// this method is not relevant to this base type
			// but is required by sequential and idle dependency scopes
		}

		public virtual void AddCollectionValueDependency(CollectionElement element, StateCollection collection)
		{
			// this method is not relevant to this base type
			// but is required by sequential and idle dependency scopes
		}

		public virtual void BeginValueAssignment(IStateElement valueToBeAssigned)
		{
			// this method is not relevant to this base type
			// but is required by sequential and idle dependency scopes to know when a known dependency is about
			// to be written to/updated
		}

		public virtual void EndValueAssignment(object assignedValue)
		{
			// this method is not relevant to this base type
			// but is required by sequential and idle dependency scopes to know when a known dependency 
			// has finished being updated.
		}

		public virtual void RegisterInlineAssignment(IStateElement element, object assignedValue)
		{
			// this method is not relevant to this base type
			// but is required by sequential and idle dependency scopes to know when an inline assignment
			// for a known dependency has occurred
		}

		public virtual void DisconnectTransientStateFromRuleSet(StateContainer parentContainer, IRuleSetInfo ruleSetInfo, long frameId)
		{
			// this is only relevant to procedure-family scopes
		}

		public virtual void OnContainerRemoved(StateContainer removedContainer, long frameId)
		{
			// A removed container that still holds an active RuleSet, or the root element when
			// there is no stack, halts the engine.
			IStateElement elementContainer = null;
			if (RuleSetStack == null)
			{
				if (RootExecutableElement != null)
				{
					elementContainer = (RootExecutableElement.Container.Equals(removedContainer)) ? (IStateElement)RootExecutableElement : null;
				}
			}
			else
			{
				foreach (var ruleSetElement in RuleSetStack)
				{
					if (ruleSetElement.Container.Equals(removedContainer))
					{
						elementContainer = ruleSetElement;
						break;
					}
				}
			}

			if (elementContainer != null)
			{
				// The error is logged and traced before the halt so both consumers record it.
				var ex = EngineExceptionFactory.ActiveRuleSetContainerOrphaned(elementContainer.GetElementId());
				Engine.LogConsumer.Log_ErrorMessage(ex);
				Engine.TraceConsumer.TraceError(ex, frameId);
				throw new HaltEngineException(ex.Message);
			}
		}

		public virtual void PersistInFlightDependencies(long frameId, IValueStack valueStack)
		{
		}

		public virtual Dictionary<Guid, StateContainer> NewContainerTracker
		{
			get { return null; }
		}

		public virtual void Dispose()
		{
		}

		public static class Expressions
		{
			private static readonly FieldInfo _engineFieldInfo;
			private static readonly FieldInfo _ringFieldInfo;
			private static readonly ConstructorInfo _procedureDependencyScopeConstructorInfo;
			private static readonly FieldInfo _scopeIdFieldInfo;
			private static readonly MethodInfo _registerInlineAssignmentMethodInfo;

			// ReSharper disable AssignNullToNotNullAttribute
			static Expressions()
			{
				_engineFieldInfo = (FieldInfo)((MemberExpression)((Expression<Func<DependencyScope, RuleEngine>>)(s => s.Engine)).Body.UnwrapConversionExpression()).Member;
				_ringFieldInfo = (FieldInfo)((MemberExpression)((Expression<Func<DependencyScope, int>>)(s => s.Ring)).Body.UnwrapConversionExpression()).Member;
				_procedureDependencyScopeConstructorInfo = typeof(ProcedureDependencyScope).GetConstructor(new[] {typeof(DependencyScope)});
				_scopeIdFieldInfo = (FieldInfo)((MemberExpression)((Expression<Func<DependencyScope, Guid>>)(s => s.ScopeId)).Body.UnwrapConversionExpression()).Member;
				// An IdleDependencyScope instance is built only to read the method; the call is
				// then bound to the DependencyScope virtual so it dispatches to whichever scope
				// runs.
				_registerInlineAssignmentMethodInfo = new Action<IStateElement, object>(new IdleDependencyScope(null, 0).RegisterInlineAssignment).Method.GetInterfaceDefinition(typeof(DependencyScope));
			}
			// ReSharper restore AssignNullToNotNullAttribute

			public static Expression Engine(Expression scope)
			{
				return Expression.Field(scope, _engineFieldInfo);
			}

			public static Expression GetCurrentRing(Expression scope)
			{
				return Expression.Field(scope, _ringFieldInfo);
			}

			public static Expression NewProcedureDependencyScope(Expression scope)
			{
				// NOTE: It will be the responsibility of the calling code to
				// dispose of the ProcedureDependencyScope on exit.
				return Expression.New(_procedureDependencyScopeConstructorInfo, scope);
			}

			public static Expression ScopeId(Expression scope)
			{
				return Expression.Field(scope, _scopeIdFieldInfo);
			}

			/// <summary>
			/// Registers the provided state element that holds a value dependent upon the execution of an inline expression, along with the result
			/// of that inline expression <b>before</b> the result has been assigned to the element.
			/// </summary>
			/// <param name="scope">The <see cref="DependencyScope"/> to which to register the inline expression.</param>
			/// <param name="targetStateElement">The <see cref="IStateElement"/> that is being assigned the result of the inline expression.</param>
			/// <param name="assignedValue">The value resulting from the inline expression. This will be bound and cast to an object.</param>
			/// <returns>An expression that binds to <see cref="IdleDependencyScope.RegisterInlineAssignment"/>.</returns>
			public static Expression RegisterInlineAssignment(Expression scope, Expression targetStateElement, Expression assignedValue)
			{
				return Expression.Call(scope, _registerInlineAssignmentMethodInfo, targetStateElement, assignedValue.EnsureObjectResult());
			}
		}
	}
}
