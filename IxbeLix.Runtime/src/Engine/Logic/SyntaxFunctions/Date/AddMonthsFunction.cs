using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class AddMonthsFunction : DateFunctionBase
	{
		public static Guid FunctionId = AddMonthsFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			// The month count is passed as resolved, with no cast here.
			return Expressions.DateTimeAddMonths(args[0], args[1]);
		}
	}
}
