/*
 * Represents the NULL literal: it compiles to the default value of object, which is null, and
 * prints as NULL.
 */
using IxbeLix.Runtime.Engine.Compiler;
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
    internal class NullExpressionNode : ExpressionNode
    {
        public NullExpressionNode()
            : base()
        {
        }

        protected override bool AssignSourceLocation
        {
            get
            {
                return false;
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            // DefaultValueExpression typed as object yields null whenever the expression is
            // evaluated.
            return new DefaultValueExpression(typeof(object));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            buffer.Append("NULL");
        }
    }    
}
