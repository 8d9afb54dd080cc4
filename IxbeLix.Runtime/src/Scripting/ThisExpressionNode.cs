/*
 * Represents the this keyword: it reads the compiler's variable named this and prints as this.
 * Although it derives from AssignableExpressionNode, assigning to it directly throws
 * NotSupportedException.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
    internal class ThisExpressionNode : AssignableExpressionNode
    {
        public ThisExpressionNode()
            : base()
        {
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.GetVariable("this");
        }

        public override Expression _GetAssignmentExpression(ScriptCompiler compiler, ExpressionNode rhs)
        {
            throw new NotSupportedException();
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            buffer.Append("this");
        }
    }    
}
