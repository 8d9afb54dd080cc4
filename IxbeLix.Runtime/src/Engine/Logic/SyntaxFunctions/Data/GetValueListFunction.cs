/*
 * Compiles the get-value-list function by casting its first already-resolved argument to
 * ValueListDataContainer.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class GetValueListFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = GetValueListFunctionBuilder.FunctionId;

		public override Guid Id { get { return FunctionId; } }

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			// Only args[0] is read. Any further arguments are ignored here.
			return args[0].EnsureCastTo(typeof(ValueListDataContainer));
		}
	}
}
