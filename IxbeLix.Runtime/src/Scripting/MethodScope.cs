/*
 * Scope for a function body. Alongside its locals it keeps an ordered signature of parameters and
 * rejects names that collide between parameters and locals. Lookup tries locals first, then
 * parameters, then the parent chain. `FinishScope` turns the body into a lambda whose delegate
 * type is built from the parameter types and `ReturnType`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Scripting
{
	internal class MethodScope : ExpressionScope
	{
		#region Constructor

		public MethodScope():base(null)
		{
			ReturnType = typeof(void);
		}

		public MethodScope( ExpressionScope parent ) : base( parent )
		{
			ReturnType = typeof( void );
		}

		#endregion

		#region Properties

		/// <summary>
		/// `ReturnType` defaults to void, which makes `FinishScope` produce an `Action` delegate
		/// type.
		/// </summary>
		public Type ReturnType { get; set; }

		#endregion

		#region Methods

		public virtual ParameterExpression CreateParameter( string name, Type t )
		{
			// A name may be a parameter only once, and never if a local of that name already
			// exists in this scope. Each case throws a distinct exception.
			if( _methodSignature.ContainsKey( name ) )
				throw EngineExceptionFactory.ParserParameterAlreadyDeclaredInThisScope( name );
			else
			{
				if( _variables.ContainsKey( name ) )
					throw EngineExceptionFactory.ParserVariableAlreadyDeclaredInThisScope( name );
				else
				{
					var parm = Expression.Parameter( t, name );
					_methodSignature.Add( name, parm );
					
					return parm;
				}
			}
		}

		public override Expression GetOrMakeVariable( string name, Type type )
		{
			// Any name already used as a parameter throws here, even when the call is only
			// resolving an existing name. Only non-parameter names reach the base get-or-create
			// logic.
			if( _methodSignature.ContainsKey( name ) )
				throw EngineExceptionFactory.ParserParameterAlreadyDeclaredInThisScope( name );

			return base.GetOrMakeVariable( name, type );
		}

		public override Expression GetVariable( string name )
		{
			Expression retVal0 = null;

			if( _variables.TryGetValue( name, out retVal0 ))
			{
				return retVal0;
			}

			ParameterExpression retVal1 = null;

			if( _methodSignature.TryGetValue( name, out retVal1 ) )
			{
				return retVal1;
			}

			return _parent != null
				? _parent.GetVariable( name )
				: null;
		}

		public override Expression FinishScope( params Expression[] exprs )
		{
			Type funcType = null;

			// For example, two object parameters with `ReturnType` object give `Func<object,
			// object, object>`. The same parameters with void give `Action<object, object>`.
			if( ReturnType != typeof( void ) )
			{
				funcType = Expression.GetFuncType(
							_methodSignature.Values.Select( parm => parm.Type )
							.Concat( new[] { ReturnType } )
							.ToArray() );
			}
			else
			{
				funcType = Expression.GetActionType(
							_methodSignature.Values.Select( parm => parm.Type )
							.ToArray() );
			}

			// The block declares named locals followed by temporaries. Its value, taken from the
			// last expression, becomes the lambda result.
			var block = Expression.Block(
								_variables.Values.Cast<ParameterExpression>()
								.Concat( _temps ).ToArray(),
								exprs );

			// The parameters are passed in the same enumeration of `_methodSignature.Values` that
			// produced the delegate's type arguments, so the two line up.
			var result = Expression.Lambda(
							funcType,
							block,
							_methodSignature.Values );

			return result;
		}

		#endregion

		#region Fields

		protected readonly Dictionary<string, ParameterExpression> _methodSignature = new Dictionary<string, ParameterExpression>();

		#endregion
	}

}
