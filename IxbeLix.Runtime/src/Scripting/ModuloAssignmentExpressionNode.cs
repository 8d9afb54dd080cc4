/*
 * Compiles `lhs %= rhs` by creating a modulo node over the operands and letting the left operand
 * store its value through GetAssignmentExpression. The base version of that method throws, so a
 * left operand that cannot be assigned fails when compiled. Validate checks the operands, and
 * _ToTScript prints the node.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class ModuloAssignmentExpressionNode : ExpressionNode
  {
    private readonly ExpressionNode _lhs;
    private readonly ExpressionNode _rhs;

    public ModuloAssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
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
      // A new modulo node is made on each call; GetExpression caches the result, so through it
      // this runs once per node.
      ModuloExpressionNode node = new ModuloExpressionNode(this._lhs, _rhs);

      return this._lhs.GetAssignmentExpression(compiler, node);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" %= ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }
  }
}
