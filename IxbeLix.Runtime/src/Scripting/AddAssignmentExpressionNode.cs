/*
 * Compiles `lhs += rhs` by wrapping both operands in an addition node and handing it to the left
 * operand's GetAssignmentExpression, which decides how the sum is stored. A left operand that
 * cannot be assigned throws there. Validate checks that both operands exist, and _ToTScript prints
 * the node back as script text.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class AddAssignmentExpressionNode : ExpressionNode
  {
    private ExpressionNode _lhs;
    private ExpressionNode _rhs;

    public AddAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
    {
      this._lhs = lhs;
      this._rhs = rhs;
    }

    [ExcludeFromCodeCoverage]
    public override void Validate(SourceSpan span)
    {
      base.Validate(span);

      // The left side is checked first, so when both operands are missing the left-hand error is
      // the one reported.
      if (this._lhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentLeftHandSideIsInvalid(), span);

      if (this._rhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentRightHandSideIsInvalid(), span);
    }

    protected override Expression _GetExpression(ScriptCompiler compiler)
    {
      AddExpressionNode addNode = new AddExpressionNode(this._lhs, this._rhs);

      return this._lhs.GetAssignmentExpression(compiler, addNode);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" += ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
