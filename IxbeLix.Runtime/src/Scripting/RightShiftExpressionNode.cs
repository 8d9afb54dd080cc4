 /*
  * Models the binary >> operator: Validate rejects a null operand, _GetExpression passes both
  * compiled operands to the compiler's Operator with ExpressionType.RightShift, and _ToTScript
  * prints the shift as script text.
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
	class RightShiftExpressionNode : ExpressionNode
	{
		/// <summary>
		/// The value to shift and the shift count, set once in the constructor.
		/// </summary>
		private readonly ExpressionNode _lhs;
		private readonly ExpressionNode _rhs;

		public RightShiftExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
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
			// The left operand, the value being shifted, is compiled before the shift count.
			return compiler.Operator( ExpressionType.RightShift,
				_lhs.GetExpression( compiler ),
				_rhs.GetExpression( compiler ) );
		}

		[ ExcludeFromCodeCoverage ]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Under a parent expression a >> 2 prints as ( a >> 2 ); otherwise it prints without
			// parentheses.
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " >> " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
 }
