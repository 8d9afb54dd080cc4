/*
 * Compiles a test that is true when the first resolved argument is null or empty, building it with
 * the Expressions helpers available through StringFunctionBase; later arguments are not read.
 */
using System;

using System.Linq.Expressions;

using IxbeLix.Repository.Infos;

using IxbeLix.Repository.Infos.Builders;

using IxbeLix.Runtime.Engine.Compiler;

using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String;

 
 
namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison

{

	internal sealed class IsNullOrEmptyFunction : StringFunctionBase

	{

		public static Guid FunctionId = IsNullOrEmptyFunctionBuilder.FunctionId;

		public override Guid Id

		{

			get { return FunctionId; }

		}

 

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)

		{

			return Expressions.IsNullOrEmpty(args[0]);

		}

	}

}
