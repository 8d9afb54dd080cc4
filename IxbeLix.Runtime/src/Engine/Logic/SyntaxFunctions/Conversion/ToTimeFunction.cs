/*
 * Compiles the to-time conversion into a DateTime. It adds a time-of-day span, taken either from
 * one argument or from hour and minute parts, as ticks to IxbeLixMinDateTime.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion
{

	internal sealed class ToTimeFunction : DateFunctionBase
	{
		public static System.Guid FunctionId = Repository.Infos.Builders.ToTimeFunctionBuilder.FunctionId;
		public override System.Guid Id
		{
			get
			{
				return FunctionId;
			}
		}


		protected override System.Linq.Expressions.Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, System.Linq.Expressions.Expression[] args)
		{
			FunctionEvalInfo functionEvalInfo = (FunctionEvalInfo)targetInfo;
			if (functionEvalInfo.Arguments.Count == 1)
			{
				// With one argument, its time of day is added as ticks to IxbeLixMinDateTime, so
				// every result shares that base date and only the clock part varies.
				return Expressions.NewDateTime(System.Linq.Expressions.Expression.Add(Expressions.DateTimeTicks(ImplicitCaster.Expressions.IxbeLixMinDateTime), Expressions.TimeSpanTicks(Expressions.TimeOfDay(args[0].EnsureCastToDateTime()))));
			}
			System.Linq.Expressions.Expression hour = args[0];
			System.Linq.Expressions.Expression minute = args[1];
			// Second defaults to 0, and millisecond is read only with exactly four arguments. For
			// (13, 30), the span is 0 days, 13 h, 30 min, 0 s and 0 ms, and it is added to the
			// base date.
			System.Linq.Expressions.Expression second = ((functionEvalInfo.Arguments.Count >= 3) ? args[2] : Int32Caster.Zero);
			System.Linq.Expressions.Expression millisecond = ((functionEvalInfo.Arguments.Count == 4) ? args[3] : Int32Caster.Zero);
			return Expressions.NewDateTime(System.Linq.Expressions.Expression.Add(Expressions.DateTimeTicks(ImplicitCaster.Expressions.IxbeLixMinDateTime), Expressions.TimeSpanTicks(Expressions.NewTimeSpan(Int32Caster.Zero, hour, minute, second, millisecond))));
		}
	}
}
