/*
 * Compiles the build-date function into Expressions.NewDateTime from year, month and day argument
 * expressions. Only the year argument is required.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class BuildDateFunction : DateFunctionBase
	{
		public static Guid FunctionId = BuildDateFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			var year = args[0];
			// Month and day fall back to Int32Caster.One when omitted, so a call with only a year
			// passes that constant for both.
			var month = args.Length > 1 ? args[1] : Int32Caster.One;
			var day = args.Length > 2 ? args[2] : Int32Caster.One;
			return Expressions.NewDateTime(year, month, day);
		}
	}
}
