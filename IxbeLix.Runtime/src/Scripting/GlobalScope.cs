/*
 * The outermost scope, with no parent. Every lookup or declaration of a name yields a
 * `GlobalVariableExpression` over the globals parameter instead of a block-local variable. The
 * globals and runtime-info parameters are pre-registered so that the inherited `FinishScope`
 * builds a lambda taking them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Scripting
{
	internal class GlobalScope : MethodScope
	{
		public GlobalScope(ParameterExpression globalsExpr, ParameterExpression runtimeScriptInfoExpr, Func<string, Expression> getThrowCannotResolveNameExpr)
			: base(null)
		{
			_globalsExpr = globalsExpr;
			_getThrowCannotResolveNameExpr = getThrowCannotResolveNameExpr;

			// These two entries are the only signature parameters of the global lambda, because
			// `CreateParameter` is overridden below to add nothing.
			_methodSignature.Add("___globals", globalsExpr);
			_methodSignature.Add("___rsi", runtimeScriptInfoExpr);
		}

		#region Methods

		/// <summary>
		/// Returning null means script-declared parameters are never added to the signature at
		/// global scope.
		/// </summary>
		public override ParameterExpression CreateParameter(string name, Type t)
		{
			return null;
		}

		#endregion

		#region Accessors

		/// <summary>
		/// A new expression is built on every call and nothing is stored in `_variables`. As a
		/// result `FinishScope` declares only temporaries here, and the base parameter-name clash
		/// check is skipped.
		/// </summary>
		public override Expression GetOrMakeVariable(string name, Type type)
		{
			return new GlobalVariableExpression(name, _globalsExpr, _getThrowCannotResolveNameExpr);
		}

		public override Expression GetVariable(string name)
		{
			return new GlobalVariableExpression( name, _globalsExpr, _getThrowCannotResolveNameExpr );
		}

		#endregion

		#region Fields

		private readonly Expression _globalsExpr;
		private readonly Func<string, Expression> _getThrowCannotResolveNameExpr;

		#endregion
	}

}
