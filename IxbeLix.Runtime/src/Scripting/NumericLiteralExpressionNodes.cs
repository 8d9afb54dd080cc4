/*
 * Holds number literals. The integer node keeps a long and remembers whether the literal was
 * written in hex; the decimal node keeps the source text and picks the constant's type only when
 * it is compiled. Both compile to a boxed constant typed as object.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
    internal abstract class NumericLiteralExpressionNode : ExpressionNode
    {
        protected NumericLiteralExpressionNode()
            : base()
        {
        }
    }

    internal class DecimalLiteralExpressionNode : NumericLiteralExpressionNode
    {
        private string _val;

        public DecimalLiteralExpressionNode(string val)
            : base()
        {
            _val = val;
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
            long longVal;
            // Text that fits a long becomes an Int64 even in this decimal node: '42' gives 42L,
            // while '4.2' fails the long parse and becomes 4.2m. Int64.TryParse here uses the
            // current culture, while the decimal parse below uses the invariant culture.
            if (Int64.TryParse(_val, out longVal))
            {
                return Expression.Constant(longVal, typeof(object));
            }

            decimal decVal;
            // NumberStyles.Number allows signs, a decimal point and thousands separators but no
            // exponent, so '1e3' reaches the throw.
            if (Decimal.TryParse(_val, NumberStyles.Number, CultureInfo.InvariantCulture, out decVal))
            {
                return Expression.Constant(decVal, typeof(object));
            }

            // This is reached only when the text is neither a valid long nor a valid decimal under
            // invariant-culture parsing.
            throw new NotSupportedException(RuntimeErrorMessageFactory.ExpressionCannotParseValueForDecimalNode().ErrorMessage);
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            // Prints the stored text unchanged, so the literal keeps its original spelling.
            buffer.Append(_val);
        }
    }

    internal class IntegerLiteralExpressionNode : NumericLiteralExpressionNode
    {
        private long _val;
        private bool _isHex;

        public IntegerLiteralExpressionNode(Int64 val)
            : base()
        {
            _val = val;
            _isHex = false;
        }

        public IntegerLiteralExpressionNode(long val, bool isHex)
            : base()
        {
            _val = val;
            _isHex = isHex;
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
            return Expression.Constant(_val, typeof(object));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            // Hex literals print as 0x with lowercase digits, e.g. 255 prints as 0xff; a negative
            // value prints its two's-complement digits, so -1 gives 0xffffffffffffffff.
            buffer.Append(_isHex ? string.Format("0x{0}", _val.ToString("x")) : _val.ToString());
        }
    }
}
