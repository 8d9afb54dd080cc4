/*
 * Represents a list literal such as [ 1, 2 ]. Compiling evaluates each element in order into an
 * object array and passes it to the List<object> constructor that takes IEnumerable<object>, so
 * every evaluation yields a new list. Printing joins the element texts with commas inside '[ ' and
 * ' ]'.
 */
using IxbeLix.Runtime.Engine.Compiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Microsoft.Scripting;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

namespace IxbeLix.Runtime.Scripting
{
    [Obfuscation(Exclude = true)]
    internal class CollectionLiteralExpressionNode : ExpressionNode
    {
        /// <summary>
        /// The list passed in is stored as is, not copied, and is exposed through Elements.
        /// </summary>
        private List<ExpressionNode> _elements;
        public List<ExpressionNode> Elements { get { return _elements; } }

        public CollectionLiteralExpressionNode(List<ExpressionNode> elements)
        {
            _elements = elements;
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return Expression.New(typeof(List<object>).GetConstructor(new Type[] { typeof(IEnumerable<object>) }), Expression.NewArrayInit(typeof(object), _elements.Select(element => element.GetExpression(compiler))));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            Buffer elementBuffer = new Buffer();
            foreach (ExpressionNode elementNode in _elements)
            {
                elementNode.ToTScript(elementBuffer, context);
                elementBuffer.Append(", ");
            }
            // With no elements there is no trailing ', ' to remove, so an empty literal prints as
            // '[  ]'.
            if (_elements.Count > 0)
            {
                elementBuffer.RemoveTrailingComma();
            }
            buffer.Append(string.Format("[ {0} ]", elementBuffer.ToString()));
        }
    }
}
