/*
 * Represents a quoted string literal. The constructor drops the surrounding quote characters and
 * undoes escaped quotes and backslashes, and compiling yields the string as an object constant.
 * Printing wraps the string in double quotes and escapes backslashes and double quotes again.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
    internal class StringLiteralExpressionNode : ExpressionNode
    {
        private readonly string _value;
        public StringLiteralExpressionNode(string val)
            : base()
        {
            // The first and last characters are taken as the quotes, so the source 'it\'s' becomes
            // it's; a string shorter than two characters makes Substring throw.
            _value = val.Substring(1, val.Length - 2)
                            .Replace("\\'", "'")
                            .Replace("\\\"", "\"")
                            .Replace("\\\\", "\\");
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
            return Expression.Constant(_value, typeof(object));
        }
        
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            // Output always uses double quotes, whatever quote the source used, and single quotes
            // are not escaped.
            buffer.Append(string.Format("\"{0}\"", _value.Replace("\\", "\\\\").Replace("\"", "\\\"")));
        }
    }
}
