/*
 * Handles `lhs <<= rhs`: compiling builds a left-shift node over the two operands and asks the
 * left operand to assign that value to itself via GetAssignmentExpression, which throws for
 * operands that do not override it. Validate reports a missing operand as a parser error, and
 * _ToTScript writes the node back as `lhs <<= rhs`.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class LeftShiftAssignmentExpressionNode : ExpressionNode
  {
    private readonly ExpressionNode _lhs;
    private readonly ExpressionNode _rhs;

    public LeftShiftAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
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
      LeftShiftExpressionNode node = new LeftShiftExpressionNode(this._lhs, this._rhs);

      return this._lhs.GetAssignmentExpression(compiler, node);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      // The context is passed unchanged to both operands; only this node adds the surrounding `( `
      // and ` )` when its parent is an expression.
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" <<= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
