using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class AddWeekdaysFunction : DateFunctionBase
	{
		public static Guid FunctionId = AddWeekdaysFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			// The weekday count is passed as resolved, with no cast here.
			return Expressions.AddWeekdays(args[0], args[1]);
		}
	}
}
