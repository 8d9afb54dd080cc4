using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class AddHoursFunction : DateFunctionBase
	{
		public static Guid FunctionId = AddHoursFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			// The hour count goes through the integer cast before the add is built.
			return Expressions.DateTimeAddHours(args[0], args[1].EnsureCastToInteger());
		}
	}
}
