/*
 * Turns `lhs *= rhs` into an assignment of the product: a multiplication node over both operands
 * is given to the left operand's GetAssignmentExpression, which builds the store or throws when
 * that operand does not override it. Validate checks the operands, and _ToTScript prints them
 * around ` *= `.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class MultiplyAssignmentExpressionNode : ExpressionNode
  {
    private readonly ExpressionNode _lhs;
    private readonly ExpressionNode _rhs;

    public MultiplyAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
    {
      this._lhs = lhs;
      this._rhs = rhs;
    }

    [ExcludeFromCodeCoverage]
    public override void Validate(SourceSpan span)
    {
      base.Validate(span);

      // Errors carry the span passed in, and a missing left operand is reported before a missing
      // right one.
      if (this._lhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentLeftHandSideIsInvalid(), span);

      if (this._rhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentRightHandSideIsInvalid(), span);
    }

    protected override Expression _GetExpression(ScriptCompiler compiler)
    {
      MultiplyExpressionNode node = new MultiplyExpressionNode(this._lhs, _rhs);

      return this._lhs.GetAssignmentExpression(compiler, node);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" *= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
