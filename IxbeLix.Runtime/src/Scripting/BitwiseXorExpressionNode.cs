 /*
  * Models the binary ^ operator, which XorAssignmentExpressionNode also builds for ^=: Validate
  * rejects a null side, _GetExpression sends both compiled sides to the compiler's Operator as
  * ExclusiveOr, and _ToTScript prints them.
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
	class BitwiseXorExpressionNode : ExpressionNode
	{
		private readonly ExpressionNode _lhs;
		private readonly ExpressionNode _rhs;

		public BitwiseXorExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		[ ExcludeFromCodeCoverage ]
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
			// The left side is compiled first, as C# evaluates the arguments left to right.
			return compiler.Operator( ExpressionType.ExclusiveOr,
				_lhs.GetExpression( compiler ),
				_rhs.GetExpression( compiler ) );
		}

		[ ExcludeFromCodeCoverage ]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Parentheses are emitted only under a parent expression; a ^ b then prints as ( a ^ b
			// ), and each side sees the same context.
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " ^ " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
 }
