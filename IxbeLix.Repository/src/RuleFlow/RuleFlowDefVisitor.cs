using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// Walks the rules of a rule set as a rule flow: the start shape, then each element (a
	/// condition with its true and false branches, an execute action or a halt), then the end
	/// shape. Conditions get a frame of their own and their branches frames below it; execute
	/// actions and halts are visited in the frame of the branch (or rule set) that holds them.
	/// </summary>
	internal abstract class RuleFlowDefVisitor<C> : RuleFlowVisitorBase<RuleElementDef, C>
	{
		protected readonly RuleSetDef _ruleSetDef;

		private IVisitorStackManager _stackManager;
		private int _recursionDepth;

		protected RuleFlowDefVisitor(RuleSetDef ruleSetDef, C rootContext)
			: base(rootContext)
		{
			_ruleSetDef = ruleSetDef;
		}

		protected override int RecursionDepth
		{
			get { return _recursionDepth; }
		}

		protected override void OnInitializeDirectImplementation(IVisitorStackManager stackManager)
		{
			_stackManager = stackManager;
		}

		public override void Visit()
		{
			// The root frame must exist before any callback. Each callback takes it by ref and may
			// replace it, and later steps use the replacement.
			IVisitorStackFrame context = _stackManager.CreateRootStackFrame(_ruleSetDef, RootContext);

			OnVisitStart(_ruleSetDef, ref context);
			OnLeaveStart(_ruleSetDef, ref context);

			// Start is visited and left before the rules, and the end shape after them.
			VisitElements(_ruleSetDef.Rules, ref context);

			OnVisitEnd(_ruleSetDef, ref context);
			OnLeaveEnd(_ruleSetDef, ref context);
		}

		protected override void VisitElements(IEnumerable<RuleElementDef> flowElements, ref IVisitorStackFrame context)
		{
			// A null list is visited as empty, e.g. for a condition's absent branch.
			if (flowElements == null)
				return;

			foreach (RuleElementDef flowElement in flowElements)
				VisitElement(flowElement, ref context);
		}

		protected override void VisitElement(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			// Order matters. A condition is never treated as a terminal or an action, and a
			// terminal is never treated as an action.
			if (flowElement is IRuleFlowCondition)
			{
				// Passed by value, so frames created for the condition and its branches never
				// replace the caller's frame.
				VisitCondition(flowElement, context);
			}
			else if (flowElement is IRuleFlowTerminal)
			{
				OnVisitHalt(flowElement, ref context);
				OnLeaveHalt(flowElement, ref context);
			}
			else if (flowElement is IRuleFlowAction)
			{
				OnVisitExecute(flowElement, ref context);
				OnLeaveExecute(flowElement, ref context);
			}
			else
			{
				var actionDef = flowElement as RuleActionDef;
				// Action definitions report their action type, and other elements report their
				// element type.
				Enum unexpectedValue = actionDef != null ? actionDef.RuleActionType : flowElement.RuleElementType;
				OnVisitError(unexpectedValue, flowElement, ref context);
			}
		}

		private void VisitCondition(RuleElementDef flowElement, IVisitorStackFrame parentContext)
		{
			// Only conditions deepen the recursion. The finally block keeps the count balanced
			// when a callback throws.
			_recursionDepth++;
			try
			{
				IVisitorStackFrame context = _stackManager.CreateChildStackFrame(parentContext, flowElement, CreateElementContext(flowElement, parentContext));
				IRuleFlowCondition condition = OnVisitCondition(flowElement, ref context);
				var sourceCondition = (IRuleFlowCondition)flowElement;

				// Both branch frames are children of the condition frame, not of each other.
				IVisitorStackFrame trueContext = _stackManager.CreateChildStackFrame(context, flowElement, CreateConditionBranchContext(ConditionBranch.True, condition, context));
				OnVisitConditionTrue(flowElement, ref trueContext);
				VisitElements(sourceCondition.TrueRules, ref trueContext);

				// A null FalseRules skips the false frame and its callback. An empty list still
				// gets both.
				if (sourceCondition.FalseRules != null)
				{
					IVisitorStackFrame falseContext = _stackManager.CreateChildStackFrame(context, flowElement, CreateConditionBranchContext(ConditionBranch.False, condition, context));
					OnVisitConditionFalse(flowElement, ref falseContext);
					VisitElements(sourceCondition.FalseRules, ref falseContext);
				}

				OnLeaveCondition(flowElement, ref context);
			}
			finally
			{
				_recursionDepth--;
			}
		}

		protected override void OnVisitError(Enum unexpectedValue, RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			throw ExceptionFactory.UnexpectedEnumValue(unexpectedValue);
		}

		protected override void OnException(object source, Exception ex)
		{
			// Rethrows with the original stack trace kept.
			ExceptionDispatchInfo.Capture(ex).Throw();
		}

		protected override void OnDispose()
		{
			_stackManager?.Dispose();
			// Cleared so that a second dispose does nothing.
			_stackManager = null;
		}
	}
}
