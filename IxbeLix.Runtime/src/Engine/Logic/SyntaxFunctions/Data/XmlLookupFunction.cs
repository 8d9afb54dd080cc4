/*
 * Compiles an XML lookup that returns the value of the first node an XPath query selects, or a
 * default when nothing matches. BuildExpression picks a path from the declared type of the first
 * argument. An XML document argument is read through a document container at run time; any other
 * argument is cast to string and parsed on each call. Both paths build the query and the optional
 * default the same way. Both end in a reflected call through the nested Expressions class, and the
 * result is cast to the declared result type.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.XPath;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using System.Reflection;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class XmlLookupFunction : Function
	{
		public static readonly Guid FunctionId = XmlLookupFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var evalInfo = (IFunctionEvalInfo) targetInfo;

			// For example, a first argument declared as a string takes the string path, and one
			// declared as an XML document takes the container path.
			if (!evalInfo.Arguments[0].ResultDataType.IsXmlDocument)
			{
				return MakeStaticTree_Using_XmlStringSource(evalInfo, compileContext);
			}

			return MakeStaticTree_Using_XmlDocContainer(evalInfo, compileContext);
		}

		private Expression MakeStaticTree_Using_XmlDocContainer(IFunctionEvalInfo evalInfo, FunctionCompileContext compileContext)
		{
			// The built argument is cast to IXmlDocumentContainer, so no string conversion or
			// parsing happens on this path.
			var xmlDocExpr = Expression.Convert(ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments[0], 0), typeof(IXmlDocumentContainer));
			var xPathQueryExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments[1], 1).EnsureCastToString();
			// With two arguments the default is a typed default for the result's CLR type. A third
			// argument replaces it after being cast to that type.
			Expression defaultValueExpr = new DefaultValueExpression(TypeUtils.ToCLRType(evalInfo.ResultDataType, true));
			if (evalInfo.Arguments.Count == 3)
			{
				defaultValueExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments[2], 2).EnsureCastTo(TypeUtils.ToCLRType(evalInfo.ResultDataType, true));
			}

			return XmlLookupFunction.Expressions.XmlLookup_XDocument(compileContext, xmlDocExpr, xPathQueryExpr, defaultValueExpr).EnsureCastTo(TypeUtils.ToCLRType(evalInfo.ResultDataType, true));
		}

		private Expression MakeStaticTree_Using_XmlStringSource(IFunctionEvalInfo evalInfo, FunctionCompileContext compileContext)
		{
			var xmlStringExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments[0], 0).EnsureCastToString();
			var xPathQueryExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments[1], 1).EnsureCastToString();
			Expression defaultValueExpr = new DefaultValueExpression(TypeUtils.ToCLRType(evalInfo.ResultDataType, true));
			if (evalInfo.Arguments.Count == 3)
			{
				defaultValueExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments[2], 2).EnsureCastTo(TypeUtils.ToCLRType(evalInfo.ResultDataType, true));
			}

			return Expressions.XmlLookup_String(xmlStringExpr, xPathQueryExpr, defaultValueExpr).EnsureCastTo(TypeUtils.ToCLRType(evalInfo.ResultDataType, true));
		}

		/// <summary>
		/// Runs the query through the container for the current engine and frame. It returns the
		/// Value of the first navigator, or the default when the sequence is empty.
		/// </summary>
		public static object XmlLookupFromXDocContainer(IXmlDocumentContainer container, string xPathQuery, object defaultValue, DependencyScope scope, long frameId)
		{
		    var navigators = container.Execute(scope.Engine, (IDataInfo) container.Info, frameId, xPathQuery);
		    foreach (var navigator in navigators)
		    {
                // Return the first entry in the nav list, if we have one
		        return navigator.Value;
		    }
			// if there are no results, return the default value
			return defaultValue;
		}

		public static object XmlLookupFromXmlString(string xmlString, string xPathQuery, object defaultValue)
		{
			XPathNavigator navigator;
			// Any parse error from the text is rethrown as the engine's XML parse exception,
			// carrying the original message.
			try
			{
				var document = new XPathDocument(new StringReader(xmlString));
				navigator = document.CreateNavigator();
				// Moves from the root to the first element so that queries are relative to it; for
				// <a><b>1</b></a> the query b returns "1".
				navigator.MoveToFollowing(XPathNodeType.Element);
			}
			catch (Exception ex)
			{
				throw EngineExceptionFactory.XmlParseException(ex.Message);
			}

			XPathNavigator[] results;
			try
			{
				// The navigator also serves as the namespace resolver. ToArray runs the whole
				// selection inside the try, so late evaluation errors are also wrapped with the
				// query text.
				results = navigator.Select(xPathQuery, navigator).Cast<XPathNavigator>().ToArray();
			}
			catch (Exception ex)
			{
				throw EngineExceptionFactory.XPathQueryException(xPathQuery, ex.Message);
			}

			// return the first result, or the default value if there are none
			return results.Length > 0 ? results[0].Value : defaultValue;
		}

		public static class Expressions
		{
			/// <summary>
			/// Method groups are cast to Func types to get their MethodInfo, and the calls below
			/// pass arguments in the same order as these signatures.
			/// </summary>
			private static readonly MethodInfo _getXmlLookupFromXDocContainer = ((Func<IXmlDocumentContainer/*container*/, string /*xPathQuery*/, object /*defaultValue*/, DependencyScope /*scope*/, long /*frameId*/,object>)XmlLookupFunction.XmlLookupFromXDocContainer).Method;
			private static readonly MethodInfo _getXmlLookupFromXmlString = ((Func<string /*xml*/, string /*xPathQuery*/, object /*defaultValue*/, object>)XmlLookupFunction.XmlLookupFromXmlString).Method;

			public static Expression XmlLookup_XDocument(FunctionCompileContext compileContext, Expression container, Expression xPathQuery, Expression defaultValue)
			{
						// Scope and frame id are supplied from the compile context rather than
						// from the rule's own arguments.
						return ExpressionFactory.Call
					(
                            _getXmlLookupFromXDocContainer,
                            container,                          // container
                            xPathQuery,                         // xPathQuery
                            defaultValue,                       // defaultValue
                            compileContext.ScopeExpr,         // scope
                            compileContext.FrameIdExpr        // frameId
					);
			}

			public static Expression XmlLookup_String(Expression xml, Expression xPathQuery, Expression defaultValue)
			{
				// ReSharper disable AssignNullToNotNullAttribute -- _getXmlLookupFromXmlString is non-null
				// ReSharper disable PossibleNullReferenceException
						return ExpressionFactory.Call
					(
                        _getXmlLookupFromXmlString,
                        xml,                    // xml
                        xPathQuery,             // xPathQuery
                        defaultValue            // defaultValue
					);
				// ReSharper restore AssignNullToNotNullAttribute
				// ReSharper restore PossibleNullReferenceException
			}
		}
	}
}
