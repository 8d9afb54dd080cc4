/*
 * Turns `lhs &= rhs` into an assignment: a bitwise-and node is built over the two operands, and
 * the left operand is asked, through GetAssignmentExpression, to store that result in itself. The
 * base ExpressionNode version of that method throws, so only left operands that override it
 * compile.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class AndAssignmentExpressionNode : ExpressionNode
  {
    private ExpressionNode _lhs;
    private ExpressionNode _rhs;

    public AndAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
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
      BitwiseAndExpressionNode bitwiseAndNode = new BitwiseAndExpressionNode(this._lhs, this._rhs);

      return this._lhs.GetAssignmentExpression(compiler, bitwiseAndNode);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      // Inside another expression the text is wrapped, so `a &= b` is written as `( a &= b )`; at
      // statement level no parentheses are added.
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" &= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
