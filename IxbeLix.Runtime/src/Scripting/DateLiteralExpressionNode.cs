/*
 * Holds a date literal written between # marks. It compiles to a boxed DateTime constant and
 * prints back between # marks in round-trip 'o' format, converting to universal time when the
 * value's Kind is Utc.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
    internal class DateLiteralExpressionNode : ExpressionNode
    {
        private DateTime _val;
        private bool _isUTC;

        public DateLiteralExpressionNode(string val)
        {
            // Strips every leading and trailing '#', then parses with the current culture; text
            // that does not parse makes DateTime.Parse throw FormatException.
            _val = DateTime.Parse(val.Trim(new char[] {'#'}));
            _isUTC = (_val.Kind == DateTimeKind.Utc);
        }

        public DateLiteralExpressionNode(DateTime val)
        {
            _val = val;
            _isUTC = (_val.Kind == DateTimeKind.Utc);
        }

        protected override bool AssignSourceLocation
        {
            get { return false; }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return Expression.Constant(_val, typeof (object));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            buffer.Append(string.Format("#{0}#", (_isUTC ? _val.ToUniversalTime().ToString("o") : _val.ToString("o"))));
        }
    }
}
