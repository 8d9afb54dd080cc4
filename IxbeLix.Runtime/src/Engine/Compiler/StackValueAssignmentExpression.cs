/*
 * An expression node for a plain or compound assignment to a named stack value. A
 * StackValueRewriter turns it into resolver-built set logic.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Compiler
{
	[DebuggerDisplay("{Name} {_assignmentType} {_rhs}")]
	internal class StackValueAssignmentExpression : Expression
	{
		private readonly StackValueExpression _expr;
		private readonly Expression _rhs;
		private readonly ExpressionType _assignmentType;

		public StackValueAssignmentExpression(StackValueExpression expr, Expression rhs, ExpressionType assignmentType)
		{
			_expr = expr;
			_rhs = rhs;
			_assignmentType = assignmentType;
		}

		public string Name => _expr.Name;

		public override Type Type => _expr.Type;

		public override ExpressionType NodeType => ExpressionType.Extension;

		public override bool CanReduce => false;

		protected override Expression Accept(ExpressionVisitor visitor)
		{
			// Any other visitor gets the node back unchanged, and its right side is not visited.
			if (!(visitor is StackValueRewriter))
				return this;
			// The right side is rewritten first, so stack values it reads also become resolver
			// expressions.
			var rhs = visitor.Visit(_rhs);
			var stackValueRewriter = (StackValueRewriter) visitor;
			switch (_assignmentType)
			{
				case ExpressionType.Assign:
					return stackValueRewriter.MakeSetValue(this._expr, rhs);
				case ExpressionType.AddAssign:
				case ExpressionType.AddAssignChecked:
				case ExpressionType.AndAssign:
				case ExpressionType.DivideAssign:
				case ExpressionType.ExclusiveOrAssign:
				case ExpressionType.LeftShiftAssign:
				case ExpressionType.ModuloAssign:
				case ExpressionType.MultiplyAssign:
				case ExpressionType.MultiplyAssignChecked:
				case ExpressionType.OrAssign:
				case ExpressionType.PowerAssign:
				case ExpressionType.RightShiftAssign:
				case ExpressionType.SubtractAssign:
				case ExpressionType.SubtractAssignChecked:
				case ExpressionType.PreIncrementAssign:
				case ExpressionType.PreDecrementAssign:
				case ExpressionType.PostIncrementAssign:
				case ExpressionType.PostDecrementAssign:
				{
					// The current value is read through MakeGetValue and combined with the
					// rewritten right side in a node of the same ExpressionType. The result is
					// then stored through MakeSetValue.
					var binary = Expression.MakeBinary(_assignmentType, stackValueRewriter.MakeGetValue(_expr), rhs);
					return stackValueRewriter.MakeSetValue(this._expr, binary);
				}
				default:
					// Any ExpressionType not listed above yields null.
					return null;
			}
		}
	}
}
