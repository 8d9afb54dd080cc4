/*
 * Compiles the EscapeXml syntax function by passing the first resolved argument expression to
 * Expressions.EscapeXml; any further arguments are never read.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class EscapeXmlFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = EscapeXmlFunctionBuilder.FunctionId;
		public override Guid Id { get { return FunctionId; } }

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, 
			Expression[] args)
		{
			return Expressions.EscapeXml(args[0]);
		}
	}
}
