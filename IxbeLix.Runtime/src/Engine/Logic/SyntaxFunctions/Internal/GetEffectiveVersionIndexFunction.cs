/*
 * Compiles a lookup that picks which version index applies at a given effective date.
 * BuildExpression sorts the known versions by effective-as-of date, newest first, and registers
 * each one as a TemporalVersion constant. It then emits a call to GetEffectiveVersionIndex,
 * passing the context date cast to DateTime. At run time that method scans the array and returns
 * the index of the first version that starts no later than the date.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal sealed class GetEffectiveVersionIndexFunction : Function
{
	public static class Expressions
	{
		private static readonly MethodInfo _getEffectiveVersionIndexMethodInfo;

		static Expressions()
		{
			Func<DateTime,  TemporalVersion[] ,  int> m0 = GetEffectiveVersionIndex;
			MethodInfo methodInfo = (_getEffectiveVersionIndexMethodInfo = m0.Method);
		}

		public static Expression GetEffectiveVersion(Expression contextEffectiveDate, Expression versionDates)
		{
			return ExpressionFactory.Call(_getEffectiveVersionIndexMethodInfo, new Expression[2]
			{
				contextEffectiveDate.EnsureCastToDateTime(),
				versionDates
			});
		}
	}

	public override Guid Id => GetEffectiveVersionIndexFunctionBuilder.FunctionId;

	protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
	{
		IGetVersionIndexEvalInfo getEffectiveVersionIndexEvalInfo = (IGetVersionIndexEvalInfo)info;
		Expression contextEffectiveDate = ExpressionBuilder.BuildFunctionArgument(compileContext, getEffectiveVersionIndexEvalInfo.EffectiveDateEval, LogicInfoArgument.ContextEffectiveDate);
		// The order must be descending because the scan returns on the first match. For versions
		// starting on days 10 and 20 (stored as 20, 10) and a context day of 15, the first entry
		// fails and day 10's index is returned.
		Expression versionDates = Expression.NewArrayInit(typeof(TemporalVersion), getEffectiveVersionIndexEvalInfo.VersionDates.OrderByDescending((IVersionInfo ver) => ver.EffectiveAsOfDate).Select((IVersionInfo version) => compileContext.RegisterConstant(new TemporalVersion(version.EffectiveAsOfDate, version.VersionIndex), typeof(TemporalVersion))));
		return Expressions.GetEffectiveVersion(contextEffectiveDate, versionDates);
	}

	public static int GetEffectiveVersionIndex(DateTime contextEffectiveDate, TemporalVersion[] versionDates)
	{
		foreach (TemporalVersion temporalVersion in versionDates)
		{
			if (contextEffectiveDate >= temporalVersion.EffectiveDate)
			{
				return temporalVersion.VersionIndex;
			}
		}
		// Reached when the array is empty or the date is earlier than every version, and index 0
		// is returned.
		return 0;
	}
}
