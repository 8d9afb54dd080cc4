/*
 * Compiles `lhs |= rhs`: a bitwise-or node combines the two operands, and the left operand is
 * asked, through GetAssignmentExpression, to assign the combined value back to itself. A left
 * operand that does not override that method throws. Validate guards against missing operands, and
 * _ToTScript writes the operator form back out.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class OrAssignmentExpressionNode : ExpressionNode
  {
    private readonly ExpressionNode _lhs;
    private readonly ExpressionNode _rhs;

    public OrAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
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
      // The left node appears twice in the result, once as the or's first operand and once as the
      // assignment target.
      BitwiseOrExpressionNode node = new BitwiseOrExpressionNode(this._lhs, _rhs);

      return this._lhs.GetAssignmentExpression(compiler, node);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" |= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
