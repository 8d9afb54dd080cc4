/*
 * Compiles a JSON lookup into a call to JsonParse, which parses the JSON text, selects a token by
 * path, and returns it as a string. A third argument supplies the default returned for null JSON
 * or an unmatched path, and an empty string is used when it is absent. All three arguments are
 * converted to strings at compile time.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class JsonLookupFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = JsonLookupFunctionBuilder.FunctionId;

		public override Guid Id { get { return FunctionId; } }

		private static class Expressions
		{
			private static readonly System.Reflection.MethodInfo _jsonParseMethodInfo;

			static Expressions()
			{
				_jsonParseMethodInfo = ((Func<string, string, string, string>) JsonParse).Method;
			}

			public static Expression JSONParse(Expression json, Expression path, Expression defaultValue)
			{
				return Expression.Call(_jsonParseMethodInfo, json.EnsureCastToString(), path.EnsureCastToString(), defaultValue.EnsureCastToString());
			}
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] rawArgs)
		{
			Expression jsonExpr = rawArgs[0];
			Expression jsonPathQuery = rawArgs[1];
			// With only two arguments, the default becomes an empty string, so a missing path
			// yields "" rather than null.
			Expression defaultValue = rawArgs.Length == 3 ? rawArgs[2] : Expression.Constant(string.Empty, typeof(string));
			return Expressions.JSONParse(jsonExpr, jsonPathQuery, defaultValue);
		}

		public static string JsonParse(string jsonArg, string jsonPathArg, string defaultValueArg)
		{
			// Null JSON short-circuits to the default without parsing, so no exception is raised.
			if (jsonArg == null)
				return defaultValueArg;
			try
			{
				// JObject.Parse accepts only a top-level JSON object, so an array or scalar at the
				// top level throws and ends up in the catch. Passing false for errorWhenNoMatch
				// makes an unmatched path return null instead of throwing.
				var token = JObject.Parse(jsonArg).SelectToken(jsonPathArg, false);
				if (token == null)
					return defaultValueArg;
				// A simple value comes back as its plain text, without JSON quotes. Objects and
				// arrays come back as formatted JSON text.
				return token.ToString();
			}
			catch (Exception err)
			{
				// Parse errors and invalid paths are both rethrown as a JSON-path query error
				// carrying the path and the original message.
				throw EngineExceptionFactory.JsonPathQueryException(jsonPathArg, err.Message, err);
			}
		}

	}
}
