/*
 * Handles `lhs >>= rhs` by building a right-shift node over the operands and passing it to the
 * left operand's GetAssignmentExpression, which stores the shifted value or throws when that
 * operand cannot be assigned. Validate throws a parser error for a missing operand, and _ToTScript
 * renders the node as text.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class RightShiftAssignmentExpressionNode : ExpressionNode
  {
    private readonly ExpressionNode _lhs;
    private readonly ExpressionNode _rhs;

    public RightShiftAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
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
      RightShiftExpressionNode node = new RightShiftExpressionNode(this._lhs, _rhs);

      return this._lhs.GetAssignmentExpression(compiler, node);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      // For `a >>= 1` nested in another expression the output is `( a >>= 1 )`; at top level it is
      // `a >>= 1`.
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" >>= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
