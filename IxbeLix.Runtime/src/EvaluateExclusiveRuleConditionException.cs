/*
 * An exception that carries only a rule-condition info id, built inside expression trees by
 * ToExpression, which finds the private Guid constructor by reflection and embeds the id as a
 * constant.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime
{
	internal sealed class EvaluateExclusiveRuleConditionException : Exception
	{
		public Guid SimpleRuleConditionInfoId { get; set; }

		public static Expression ToExpression(Guid simpleRuleConditionInfoId)
		{
			// BindingFlags.NonPublic is required because the only constructor is private.
			return Expression.New(typeof(EvaluateExclusiveRuleConditionException).GetConstructor(
				BindingFlags.Instance | BindingFlags.NonPublic, null,
				new[] { typeof(Guid) }, null), Expression.Constant(simpleRuleConditionInfoId));
		}

		private EvaluateExclusiveRuleConditionException(Guid simpleRuleConditionInfoId)
		{
			SimpleRuleConditionInfoId = simpleRuleConditionInfoId;
		}
	}
}
