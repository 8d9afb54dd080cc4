 using System;
 using System.Linq;
 using Microsoft.Scripting;
 using System.Linq.Expressions;
 using System.Diagnostics.CodeAnalysis;
 using System.Reflection;
 using BindingFlags = System.Reflection.BindingFlags;
 using LabelTarget = System.Linq.Expressions.LabelTarget;

namespace IxbeLix.Runtime.Scripting
{
	/// <summary>
	/// Ternary "c ? a : b". The two branches must either both give a value or both give none.
	/// </summary>
	internal class ConditionalExpressionNode : ExpressionNode
	{
		private ExpressionNode _condition;
		private ExpressionNode _lhs;
		private ExpressionNode _rhs;

		public ConditionalExpressionNode( ExpressionNode condition, ExpressionNode lhs, ExpressionNode rhs )
		{
			_condition = condition;
			_lhs = lhs;
			_rhs = rhs;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _condition == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionComplexSyntaxIsInvalid(), span );
			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionTrueBranchIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionFalseBranchIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			Expression lhs = _lhs.GetExpression( compiler );
			Expression rhs = _rhs.GetExpression( compiler );

			// With values on both sides, Expression.Condition needs matching types, so both are
			// boxed to object. For example 1 and "x" both become object.
			if ( lhs.Type != typeof( void ) && rhs.Type != typeof( void ) )
			{
				// Both sides of the conditional expression return a value.
				// Their types may differ, so we'll do the cast to object here - the code consuming the value
				// should then either explicitly cast it to what it expects,
				// or rely on the unbox behaviour
				lhs = Expression.Convert( lhs, typeof( object ) );
				rhs = Expression.Convert( rhs, typeof( object ) );
			}
			else if ( lhs.Type != typeof( void ) || rhs.Type != typeof( void ) )
			{
				// One side does not return a value, the other does.
				// We can't have that.
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionConditionalBranchesMustEitherBothReturnAValueOrNot(), Span );
			}

			// The condition is converted to bool, which unboxes an object value; a non-bool value
			// fails at run time.
			return Expression.Condition( Expression.Convert( _condition.GetExpression( compiler ), typeof( bool ) ), lhs, rhs );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			// Written with parentheses only under a parent expression, so nested ternaries keep
			// their grouping.
			_condition.ToTScript( buffer, context );
			buffer.Append( " ? " );
			_lhs.ToTScript( buffer, context );
			buffer.Append( " : " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
}
