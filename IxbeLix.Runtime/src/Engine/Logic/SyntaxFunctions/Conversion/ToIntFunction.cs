/*
 * Compiles the to-integer function as the implicit integer cast of its first argument. Only
 * args[0] is read.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion
{

	internal sealed class ToIntFunction : PreResolvedArgumentsFunction
	{
		public static System.Guid FunctionId = Repository.Infos.Builders.ToIntFunctionBuilder.FunctionId;
		public override System.Guid Id
		{
			get
			{
				return FunctionId;
			}
		}


		protected override System.Linq.Expressions.Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, System.Linq.Expressions.Expression[] args)
		{
			return ImplicitCastExtensions.EnsureCastToInteger(args[0]);
		}
	}
}
