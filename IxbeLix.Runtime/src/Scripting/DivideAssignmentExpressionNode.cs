/*
 * Compiles `lhs /= rhs` as a store back into the left operand: a division node is created over
 * both operands and passed to the left operand's GetAssignmentExpression, which throws for
 * operands that cannot be assigned. Validate requires both operands, and _ToTScript renders the
 * node as text.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class DivideAssignmentExpressionNode : ExpressionNode
  {
    /// <summary>
    /// Both operands are fixed at construction; the same left node serves both as the assignment
    /// target and as the division's first operand.
    /// </summary>
    private readonly ExpressionNode _lhs;
    private readonly ExpressionNode _rhs;

    public DivideAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
    {
      this._lhs = lhs;
      this._rhs = rhs;
    }

    [ExcludeFromCodeCoverage]
    public override void Validate(SourceSpan span)
    {
      base.Validate(span);

      if (this._lhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentLeftHandSideIsInvalid(), span);

      if (this._rhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentRightHandSideIsInvalid(), span);
    }

    protected override Expression _GetExpression(ScriptCompiler compiler)
    {
      DivideExpressionNode node = new DivideExpressionNode(this._lhs, this._rhs);

      return this._lhs.GetAssignmentExpression(compiler, node);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      // Parentheses appear only when the parent is an expression, as in `( x /= 2 )`.
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" /= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
