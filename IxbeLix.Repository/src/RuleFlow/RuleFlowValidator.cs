/*
 * Checks whether a rule set meets the requirements of a rule flow by walking it with the
 * RuleFlowDefVisitor pattern, collecting messages instead of throwing. One ValidatorContext is
 * shared by every stack frame, so its counts and messages build up across the whole walk.
 * Conditions, executes and halts are counted as each is left, and an exclusive rule must hold
 * exactly one condition. At the end the fire and run modes are checked. For a RuleFlowDef,
 * orphaned authoring shapes, the layout's own validation and the number of designer shapes against
 * the counted rules are also checked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Designer;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleFlow
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class RuleFlowValidator : RuleFlowDefVisitor<RuleFlowValidator.ValidatorContext>
	{
		bool _ruleAppValidation;

		/// <summary>
		/// ruleAppValidation turns on the report of orphaned shapes kept in a rule flow's authoring
		/// state.
		/// </summary>
		public RuleFlowValidator(RuleSetDef ruleSetDef, bool ruleAppValidation)
			: base(ruleSetDef, new ValidatorContext(ruleSetDef))
		{
			_ruleAppValidation = ruleAppValidation;
		}

		public bool IsValid
		{
			// True only when no check added a message, so it is meaningful only after the walk has
			// run.
			get { return RootContext.Messages.Count == 0; }
		}

		public IReadOnlyList<string> Messages
		{
			get { return RootContext.MessagesWrapper; }
		}

		public int RuleCount
		{
			get { return RootContext.RuleCount; }
		}

		protected override ValidatorContext CreateElementContext(RuleElementDef flowElement, IVisitorStackFrame context)
		{
			// Returning the same context for each element and branch makes every frame share one
			// counter and one message list.
			return context.Value;
		}

		protected override ValidatorContext CreateConditionBranchContext(ConditionBranch childType, IRuleFlowCondition condition, IVisitorStackFrame context)
		{
			return context.Value;
		}

		protected override void OnVisitStart(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnLeaveStart(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override IRuleFlowCondition OnVisitCondition(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			return (IRuleFlowCondition)flowElement;
		}

		protected override void OnVisitConditionTrue(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnVisitConditionFalse(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnLeaveCondition(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			var validatorContext = context.Value;

			// Counted on leave, after both branches have been visited.
			validatorContext.RuleCount++;

			IRuleFlowCondition flowCondition = (IRuleFlowCondition)flowElement;
			if (flowCondition.IsExclusive)
			{
				if (flowElement is ExclusiveRuleDef exclusiveRule)
				{
					// An ExclusiveRuleDef must hold exactly one condition; one with two
					// conditions, for example, adds a message reporting 2.
					if (exclusiveRule.Conditions.Count != 1)
						validatorContext.Messages.Add("A '" + nameof(Repository.RuleElements.ExclusiveRuleDef) + "' used in a rule flow must have exactly one condtion but the condition '" + exclusiveRule.Name + "' had " + exclusiveRule.Conditions.Count + " conditions.");
				}
			}
		}

		protected override void OnVisitExecute(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnLeaveExecute(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			context.Value.RuleCount++;
		}

		protected override void OnVisitHalt(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnLeaveHalt(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			context.Value.RuleCount++;

			// A Halt on the true or false leg of an exclusive requires different handing. 
			if (context.FlowElement is IRuleFlowCondition condition)
			{
				// context.FlowElement is the enclosing frame's element, so this applies when the
				// halt sits directly in a branch of an exclusive condition; a halt that is the
				// last item of the false list, or else of the true list, counts once as terminal.
				if (condition.IsExclusive)
				{
					if (condition.FalseRules.Count > 0 && ReferenceEquals(flowElement, condition.FalseRules[condition.FalseRules.Count - 1]))
						context.Value.HaltAsTerminalCount++;
					else if (condition.TrueRules.Count > 0 && ReferenceEquals(flowElement, condition.TrueRules[condition.TrueRules.Count - 1]))
						context.Value.HaltAsTerminalCount++;
				}
			}
		}

		protected override void OnVisitEnd(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
		}

		protected override void OnLeaveEnd(RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			var validatorContext = context.Value;

			// These two mode checks apply to every rule set, whether or not it is already a
			// RuleFlowDef.
			if (_ruleSetDef.FireMode != RuleSetFireMode.Explicit)
				validatorContext.Messages.Add("The " + _ruleSetDef.GetType().Name + " must be set to " + nameof(RuleSetFireMode) + "." + RuleSetFireMode.Explicit);

			if (_ruleSetDef.RunMode != RuleSetRunMode.SequentialRunOnce)
				validatorContext.Messages.Add("The " + _ruleSetDef.GetType().Name + " must be set to " + nameof(RuleSetRunMode) + "." + RuleSetRunMode.SequentialRunOnce);

			if (validatorContext.IsRuleFlow)
			{
				RuleFlowDef ruleFlow = (RuleFlowDef)_ruleSetDef;

				int orphanedFlowShapeCount = 0;
				if (_ruleAppValidation && ruleFlow.AuthoringStateSpecified)
				{
					// Each item left in the authoring state counts as one orphaned shape; a count
					// of exactly one gets singular wording, any other count plural.
					orphanedFlowShapeCount = ruleFlow.AuthoringState.Items.Count;

					// Even for a single entry, we need to state why it's there to aid the rule author in cleaning it up.
					StringBuilder msgBuilder = new StringBuilder();
					msgBuilder.Append(orphanedFlowShapeCount == 1 ? "There is " + orphanedFlowShapeCount + " disconnected/orphaned shape" : "There are " + orphanedFlowShapeCount + " disconnected/orphaned shapes");
					msgBuilder.AppendFormat(" on the rule flow '{0}'.", ruleFlow.Name);

					validatorContext.Messages.Add(msgBuilder.ToString());
				}

				// While this Validate call will probably fail in RuleApp scenarios we call it to display more information
				// and hopefully help the user correct the problem before saving as a .ruleflowx.
				if (!ruleFlow.DesignerLayout.Validate(out string[] layoutErrors))
					validatorContext.Messages.AddRange(layoutErrors);

				// Example: one condition whose true branch holds an execute and whose false branch
				// holds a halt gives RuleCount 3, so 5 shapes are expected with start and end;
				// convergence shapes are excluded from the found count.
				int expectedItems = validatorContext.RuleCount + 2; // +2 for the start and end shapes.
				int foundItems = CountNonConvergenceLayouts(ruleFlow.DesignerLayout.ItemLayouts);

				if (expectedItems != foundItems)
				{
					validatorContext.Messages.Add("Expected " + expectedItems + " " + nameof(RuleFlowDesignerItemLayout) + " in " + nameof(RuleFlowDef) + ".DesignerLayout but there were " + foundItems + ".");
				}
			}
		}

		protected override void OnVisitError(Enum unexpectedValue, RuleElementDef flowElement, ref IVisitorStackFrame context)
		{
			string pathOnFailure;
			try
			{
				// Any exception while reading the path falls back to the element's name so the
				// message can still be built.
				pathOnFailure = flowElement.AuthoringElementPath;
			}
			catch
			{
				pathOnFailure = flowElement.Name;
			}

			context.Value.Messages.Add(nameof(RuleFlowDef) + ".Rules may not contain the element '" + pathOnFailure + "' of type '" + flowElement.GetType().Name + "'.");
		}

		private static int CountNonConvergenceLayouts(List<Designer.DesignerItemLayout> layouts)
		{
			int count = 0;
			for (int i = 0; i < layouts.Count; i++)
			{
				// Each layout is cast to RuleFlowDesignerItemLayout, so any other layout type
				// throws InvalidCastException; Convergence shapes are skipped.
				if (((RuleFlowDesignerItemLayout)layouts[i]).ShapeType != RuleFlowShapeType.Convergence)
					count++;
			}
			return count;
		}

		/// <summary>
		/// State shared by the whole walk; RuleCount and HaltAsTerminalCount start at zero.
		/// </summary>
		internal class ValidatorContext
		{
			public readonly List<string> Messages;
			public readonly IReadOnlyList<string> MessagesWrapper;
			public readonly bool IsRuleFlow;
			public int RuleCount;
			public int HaltAsTerminalCount;

			public ValidatorContext(RuleSetDef ruleSetDef)
			{
				Messages = new List<string>();
				// Callers see the messages only through this read-only wrapper, created once per
				// context.
				MessagesWrapper = new GenericReadOnlyList<string>(Messages);
				IsRuleFlow = ruleSetDef is RuleFlowDef;
			}
		}
	}
}
