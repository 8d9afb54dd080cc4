/*
 * Compiles the to-date-time conversion. A single argument is implicitly cast to a DateTime.
 * Otherwise the arguments are read as date and clock components, missing parts get defaults, and a
 * DateTime of kind Local is built.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion
{

	internal sealed class ToDateTimeFunction : DateFunctionBase
	{
		public static System.Guid FunctionId = Repository.Infos.Builders.ToDateTimeFunctionBuilder.FunctionId;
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
			if (args.Length == 1)
			{
				return args[0].EnsureCastToDateTime();
			}
			var year = args[0];
			var month = args[1];
			// Optional parts follow the argument count recorded in FunctionEvalInfo. Day defaults
			// to 1, and hour, minute and second default to 0. Millisecond is read only when
			// exactly seven arguments are given, so three arguments give zero for every clock
			// part.
			var day = ((functionEvalInfo.Arguments.Count >= 3) ? args[2] : Int32Caster.One);
			var hour = ((functionEvalInfo.Arguments.Count >= 4) ? args[3] : Int32Caster.Zero);
			var minute = ((functionEvalInfo.Arguments.Count >= 5) ? args[4] : Int32Caster.Zero);
			var second = ((functionEvalInfo.Arguments.Count >= 6) ? args[5] : Int32Caster.Zero);
			var millisecond = ((functionEvalInfo.Arguments.Count == 7) ? args[6] : Int32Caster.Zero);
			return Expressions.NewDateTime(year, month, day, hour, minute, second, millisecond, System.DateTimeKind.Local);
		}
	}
}
