/*
 * Tracks named variables and numbered temporaries while a LINQ expression tree is being built.
 * Name lookups that miss here continue up the parent chain. `FinishScope` wraps the given
 * expressions in a block that declares every named variable and temporary of this scope, and the
 * block's value is the last expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Scripting
{
	internal class ExpressionScope
	{
		#region Properties

		public ExpressionScope Parent
		{
			get { return _parent; }
		}

		public IEnumerable<Expression> Items
		{
			get { return _variables.Values; }
		}

		#endregion

		#region Methods

		public ExpressionScope( ExpressionScope parent )
		{
			_parent = parent;
		}

		public Expression DeclareTempVariable( Type type )
		{
			// Temporaries are numbered per scope, starting at 1: the first is "___1" and the
			// second "___2". They are never entered in `_variables`, so `GetVariable` cannot find
			// them by name.
			string name = string.Format( "___{0}", _temps.Count + 1 );
			var temp = Expression.Variable( type, name );
			_temps.Add( temp );
			return temp;
		}

		public virtual Expression GetOrMakeVariable( string name, Type type )
		{
			Expression retVal;

			// A repeated name returns the variable created first, and the type passed on later
			// calls is ignored.
			if( !_variables.TryGetValue( name, out retVal ) )
			{
				retVal = Expression.Variable( type, name );
				_variables.Add( name, retVal );
			}

			return retVal;
		}

		public virtual Expression GetVariable( string name )
		{
			Expression retVal;

			// Only this scope's named variables are checked before delegating to the parent. The
			// result is null when no scope in the chain has the name.
			if( _variables.TryGetValue( name, out retVal ) )
			{
				return retVal;
			}

			return _parent != null
				? _parent.GetVariable( name )
				: null;
		}

		public virtual Expression FinishScope( params Expression[] exprs )
		{
			var vars = new List<ParameterExpression>();
			// The loop casts each stored value to `ParameterExpression`. That holds for the values
			// added by `GetOrMakeVariable` here, which come from `Expression.Variable`.
			foreach( ParameterExpression expr in _variables.Values )
			{
				vars.Add( expr );
			}
			_temps.ForEach( e => vars.Add( e ) );

			// `Expression.Block` needs at least one expression in `exprs`.
			var result = Expression.Block( vars, exprs );
			return result;
		}

		#endregion

		#region Fields

		protected readonly ExpressionScope _parent;
		protected readonly Dictionary<string, Expression> _variables = new Dictionary<string, Expression>();
		protected readonly List<ParameterExpression> _temps = new List<ParameterExpression>();

		#endregion
	}

}
