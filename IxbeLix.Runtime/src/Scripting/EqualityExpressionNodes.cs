 /*
  * Four comparison nodes share one shape: two operands checked for null in Validate, lowered in
  * _GetExpression, and printed with their operator in _ToTScript. == goes through the compiler's
  * Operator with ExpressionType.Equal, and != negates that same result after converting it to
  * bool. === and !== are built by TypeHelpers.MakeLikeExpression instead, with !== applying
  * Expression.Not directly to its result.
  */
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
	class EqualityExpressionNode : ExpressionNode
	{
		/// <summary>
		/// Set once by the constructor; Validate reports a null side against the given span.
		/// </summary>
		private ExpressionNode _lhs;
		private ExpressionNode _rhs;

		public EqualityExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// The left operand is compiled first, as C# evaluates arguments in order.
			return compiler.Operator( ExpressionType.Equal,
				_lhs.GetExpression( compiler ),
				_rhs.GetExpression( compiler ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Parenthesized only under a parent expression: a == b nested in another operator
			// prints as ( a == b ).
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " == " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}

	/// <summary>
	/// Compiles != as the negation of the same Equal operation EqualityExpressionNode uses, so both
	/// operators agree on which values are equal.
	/// </summary>
	class InequalityExpressionNode : ExpressionNode
	{
		private ExpressionNode _lhs;
		private ExpressionNode _rhs;

		public InequalityExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// The Operator result is converted to bool first because Expression.Not is logical
			// only on bool and would be a bitwise complement on an integer type.
			return Expression.Not( Expression.Convert( 
					compiler.Operator( ExpressionType.Equal,
					_lhs.GetExpression( compiler ),
					_rhs.GetExpression( compiler ) ),
				typeof( bool ) ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " != " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}

	/// <summary>
	/// Compiles === through TypeHelpers.MakeLikeExpression rather than the compiler's Equal
	/// operator.
	/// </summary>
	class StrictEqualityExpressionNode : ExpressionNode
	{
		private ExpressionNode _lhs;
		private ExpressionNode _rhs;

		public StrictEqualityExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span );
		}

		/// <summary>
		/// Both operands are compiled, left first, before MakeLikeExpression combines them.
		/// </summary>
		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			return TypeHelpers.MakeLikeExpression( _lhs.GetExpression( compiler ), _rhs.GetExpression( compiler ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " === " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}

	class StrictInequalityExpressionNode : ExpressionNode
	{
		private ExpressionNode _lhs;
		private ExpressionNode _rhs;

		public StrictInequalityExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// Expression.Not is applied with no conversion, unlike in InequalityExpressionNode, so
			// this relies on MakeLikeExpression returning a type that Not accepts.
			return Expression.Not( TypeHelpers.MakeLikeExpression( _lhs.GetExpression( compiler ), _rhs.GetExpression( compiler ) ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			// Example: a !== b under a parent expression prints as ( a !== b ).
			buffer.Append( " !== " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
}
