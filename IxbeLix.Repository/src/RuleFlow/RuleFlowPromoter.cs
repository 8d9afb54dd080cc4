/*
 * Builds a new RuleFlowDef from a rule set by walking its elements with the RuleFlowDefVisitor
 * pattern. Each condition, execute and halt element is copied with its Guids kept, and a designer
 * shape is laid out for it. Every frame's PromoterContext shares one RuleFlowDef and its
 * DesignerLayout. Only the Rules collection that copies go into changes, switching to a condition
 * copy's true or false list inside a branch. The start visit validates the rule set and clears the
 * target rules, and the end visit closes the layout and, when asked, swaps the source rule set for
 * the new flow.
 */
using System;
using IxbeLix.Repository.Designer;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.RuleFlow
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class RuleFlowPromoter : RuleFlowDefVisitor<RuleFlowPromoter.PromoterContext>
	{
		/// <summary>
		/// replaceRuleSet only decides whether the end visit puts the new flow in the source rule
		/// set's place; the flow is built and readable through RuleFlowDef either way.
		/// </summary>
		public RuleFlowPromoter(RuleSetDef ruleSetDef, bool replaceRuleSet)
			: base(ruleSetDef, new PromoterContext(replaceRuleSet))
		{
		}

		/// <summary>
		/// The flow being built, held by the root context; every child context points at the same
		/// instance.
		/// </summary>
		public RuleFlowDef RuleFlowDef
		{
			get { return RootContext.RuleFlowDef; }
		}

		protected override PromoterContext CreateElementContext(RuleElementDef flowElement, IVisitorStackFrame context)
		{
			// Elements nested under an element add their copies to the same Rules collection as
			// the parent frame.
			return new PromoterContext(context.Value.Rules, context.Value);
		}

		protected override PromoterContext CreateConditionBranchContext(ConditionBranch childType, IRuleFlowCondition condition, IVisitorStackFrame context)
		{
			// Each branch gets a context whose Rules is that branch's list on the given condition,
			// so copies visited inside the branch land there; any other enum value throws.
			switch (childType)
			{
				case ConditionBranch.True:
					return new PromoterContext(condition.TrueRules, context.Value);
				case ConditionBranch.False:
					return new PromoterContext(condition.FalseRules, context.Value);
				default:
					throw ExceptionFactory.UnexpectedEnumValue(childType);
			}
		}

		protected override void OnVisitStart(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			string[] errors;
			// Validation runs before any values are copied or rules cleared, so a rule set that
			// fails leaves the target flow untouched and the ValidationException carries the error
			// list.
			if (!RuleFlowDef.Validate(_ruleSetDef, out errors))
				throw new IxbeLix.Common.Exceptions.ValidationException("The " + nameof(RuleSetDef) + " '" + _ruleSetDef.Name + "' does not satisfy the requirements to become a " + nameof(Repository.RuleElements.RuleFlowDef), errors);

			RuleFlowDef.CopyPromoteValues(_ruleSetDef, context.Value.RuleFlowDef);

			// The start shape's position comes from the source rule set and opens the layout that
			// the later action, branch and convergence calls extend.
			double startLeft = RuleFlowDesignerLayout.CalculateStartLeft(_ruleSetDef);
			double startTop = RuleFlowDesignerLayout.CalculateStartTop(_ruleSetDef);

			context.Value.RuleFlowDef.DesignerLayout.StartLayout(startLeft, startTop);

			// Remove the rules only when the promoter knows it has a valid RuleSet to promote.  This will preserve the sort order position in case the RuleSetDef is removed from the tree.
			context.Value.RuleFlowDef.Rules.Clear();
		}

		protected override void OnLeaveStart(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override IRuleFlowCondition OnVisitCondition(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			// The copy keeps the source Guids, so the branch handlers, which lay out by
			// flowElement.Guid of the source, match the copied shape.
			RuleElementDef newFlowElement = flowElement.CopyWithSameGuids();
			context.Value.Rules.Add(newFlowElement);

			IRuleFlowCondition newCondition = (IRuleFlowCondition)newFlowElement;
			// The copied branch lists are emptied so the visit of each branch refills them with
			// fresh copies; FalseRules is null-checked because a condition can lack a false list.
			newCondition.TrueRules.Clear();
			if (newCondition.FalseRules != null)
				newCondition.FalseRules.Clear();

			return newCondition;
		}

		protected override void OnVisitConditionTrue(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			context.Value.Layout.LayoutConditionBranchTrue(flowElement.Guid);
		}

		protected override void OnVisitConditionFalse(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			context.Value.Layout.LayoutConditionBranchFalse();
		}

		protected override void OnLeaveCondition(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			// Exclusive conditions also get a convergence shape under a fresh Guid tied to the
			// condition's Guid; the validator leaves Convergence shapes out of its shape count.
			context.Value.Layout.EndLayoutCondition();

			IRuleFlowCondition flowCondition = (IRuleFlowCondition)flowElement;
			if (flowCondition.IsExclusive)
			{
				var newGuid = Guid.NewGuid();
				context.Value.Layout.LayoutConvergence(newGuid, flowElement.Guid);
			}
		}

		protected override void OnVisitExecute(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			RuleActionDef newFlowElement = (RuleActionDef)flowElement.CopyWithSameGuids();
			context.Value.Rules.Add(newFlowElement);

			RuleFlowShapeType shapeType;
			if (flowElement is ExecuteActionDef)
			{
				RuleSetDef executeOf = ((ExecuteActionDef)flowElement).GetRuleSet();
				if (executeOf != null)
				{
					// A rule set that executes itself is drawn as the flow shape; other targets
					// are drawn as flow or rule set shapes, and an unresolved target
					// falls back to a plain rule set shape.
					if (ReferenceEquals(executeOf, _ruleSetDef))
						shapeType = RuleFlowShapeType.RuleFlow;
					else
						shapeType = executeOf is RuleFlowDef ? RuleFlowShapeType.RuleFlow : RuleFlowShapeType.RuleSet;
				}
				else
					shapeType = RuleFlowShapeType.RuleSet;
			}
			else if (flowElement is ExecuteMemberRuleSetActionDef)
			{
				shapeType = RuleFlowShapeType.MemberRuleSet;
			}
			else if (flowElement is ExecuteWorkflowActionDef)
			{
				shapeType = RuleFlowShapeType.WorkFlow;
			}
			else
				throw new RuleException("Unexpected def type '" + flowElement.GetType().Name + "' encountered during promotion");

			// Only the three execute kinds above reach this point; any other action type has
			// already thrown, after its copy was added but before a shape was laid out.
			context.Value.Layout.LayoutAction(shapeType, newFlowElement.Guid);
		}

		protected override void OnLeaveExecute(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnVisitHalt(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			HaltRuleSetActionDef newFlowElement = (HaltRuleSetActionDef)flowElement.CopyWithSameGuids();
			context.Value.Rules.Add(newFlowElement);

			context.Value.Layout.LayoutAction(RuleFlowShapeType.Halt, newFlowElement.Guid);
		}

		protected override void OnLeaveHalt(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnVisitEnd(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			// The layout is closed before ReplaceWith, so the flow is complete when it takes the
			// rule set's place.
			context.Value.Layout.EndLayout();

			if (context.Value.ReplaceRuleSet)
				_ruleSetDef.ReplaceWith(context.Value.RuleFlowDef);
		}

		protected override void OnLeaveEnd(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		internal class PromoterContext
		{
			public readonly RuleFlowDef RuleFlowDef;
			public readonly RuleFlowDesignerLayout Layout;
			public readonly bool ReplaceRuleSet;
			public readonly RuleElementDefCollection Rules;

			/// <summary>
			/// Root context: creates the empty target flow, and Layout and Rules are that flow's
			/// own DesignerLayout and Rules, so top-level copies go straight into it.
			/// </summary>
			public PromoterContext(bool replaceRuleSet)
			{
				this.RuleFlowDef = new RuleFlowDef();
				this.Layout = RuleFlowDef.DesignerLayout;
				this.ReplaceRuleSet = replaceRuleSet;
				this.Rules = RuleFlowDef.Rules;
			}

			/// <summary>
			/// Child context: keeps the parent's flow, layout and replace flag but directs copies
			/// into the given collection.
			/// </summary>
			public PromoterContext(RuleElementDefCollection rules, PromoterContext previous)
			{
				RuleFlowDef = previous.RuleFlowDef;
				Layout = previous.Layout;
				ReplaceRuleSet = previous.ReplaceRuleSet;
				Rules = rules;
			}
		}
	}
}
