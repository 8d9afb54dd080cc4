/*
 * Builds the compiled expression that fetches an XML document as a data container, for the shared
 * get-data-container base. The document definition is either registered as a constant or resolved
 * from an evaluated name at run time through GetInfo. It is then passed with the effective and
 * created dates to the rule session's data provider.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using Expr = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class GetXmlDocumentDataContainerFunction : GetDataContainerFunctionBase
	{
		public static readonly Guid FunctionId = FunctionIds._GetXmlDocumentDataContainerFunction;

		public override Guid Id { get { return FunctionId; } }

		protected override Expr MakeGetDataContainerExpression(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, Expr effectiveDateExpr, Expr createdDateExpr)
		{
			Expr xmlDocInfoExpr;
			// The constant path is chosen whenever the eval info already carries a resolved
			// SourceInfo. The name path only compiles the name expression and defers resolution.
			if (evalInfo.SourceInfo != null)
			{
				xmlDocInfoExpr = compileContext.RegisterConstant(evalInfo.SourceInfo);
			}
			else
			{
				var nameExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceNameEval);
				xmlDocInfoExpr = Expressions.GetXmlDocumentInfo(compileContext, nameExpr);
			}

			var result = RuleSessionDataProvider.Expressions.GetXmlDocument(compileContext, xmlDocInfoExpr, effectiveDateExpr, createdDateExpr);
			return result;
		}

		/// <summary>
		/// Invoked from compiled code via the MethodInfo below. A null entry for the name raises
		/// the data-element-not-resolved error, and an entry of another info type fails the cast.
		/// </summary>
		public static IXmlDocumentInfo GetInfo(IRuleApplicationInfo ruleAppInfo, string xmlDocumentName)
		{
			var info = (IXmlDocumentInfo)ruleAppInfo.DataInfos[xmlDocumentName];
			if (info == null)
				throw EngineExceptionFactory.DataElementCouldNotBeResolved(xmlDocumentName);
			return info;
		}

		private static class Expressions
		{
			private static readonly System.Reflection.MethodInfo _getXmlDocumentInfo;

			static Expressions()
			{
				// Bound through a typed delegate so the reflected method always matches GetInfo's
				// signature.
				_getXmlDocumentInfo = ((Func<IRuleApplicationInfo, string, IXmlDocumentInfo>)GetInfo).Method;
			}

			public static Expr GetXmlDocumentInfo(FunctionCompileContext compileContext, Expr xmlDocumentName)
			{
				return ExpressionFactory.Call(_getXmlDocumentInfo, compileContext.RuleAppInfoExpr, xmlDocumentName);
			}
		}
	}
}
