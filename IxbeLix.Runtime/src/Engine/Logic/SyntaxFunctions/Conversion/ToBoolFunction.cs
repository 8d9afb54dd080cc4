/*
 * Compiles the to-bool function. The base class resolves the argument expressions first. Only the
 * first of them is used, wrapped in the engine's implicit cast to bool, so any further arguments
 * take no part in the result.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion
{
	internal sealed class ToBoolFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = ToBoolFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			var functionEvalInfo = (FunctionEvalInfo) targetInfo;
			return args[0].EnsureCastToBool();
		}
	}
}
