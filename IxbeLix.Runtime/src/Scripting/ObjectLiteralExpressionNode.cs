/*
 * Compiles an object literal such as { a : 1 } into a block that creates a new ScriptObject, sets
 * its Prototype, assigns the remaining entries and yields the object. The key Prototype supplies
 * the prototype and is not stored as a member; without that key, the value of the script variable
 * __RootPrototype is used. The key Class is written to the object's Class property as a string,
 * and every other key goes through compiler.SetMember.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Microsoft.Scripting;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

namespace IxbeLix.Runtime.Scripting
{
    internal class ObjectLiteralExpressionNode : ExpressionNode
    {
        private Dictionary<string, ExpressionNode> _initVals;
        public Dictionary<string, ExpressionNode> InitVars { get { return _initVals; } }

        public ObjectLiteralExpressionNode(Dictionary<string, ExpressionNode> initVals)
        {
            _initVals = initVals;
        }

        [Obfuscation(Exclude = true)]
        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            List<Expression> expressions = new List<Expression>();


            // Local variable scoped to the block and holding the object under construction.
            ParameterExpression obj = Expression.Variable(typeof(ScriptObject));
            expressions.Add(Expression.Assign(obj, Expression.New(typeof(ScriptObject))));

            Expression prototypeExpr = null;
            
            ////assign default prototype
            if (_initVals.Keys.Contains("Prototype"))
            {
                // The Prototype value is converted to ScriptObject here and again at the
                // assignment below; a value of another type makes the conversion fail at run time.
                prototypeExpr = Expression.Convert(_initVals["Prototype"].GetExpression(compiler), typeof(ScriptObject));
            }
            else
            {
                prototypeExpr = compiler.GetVariable("__RootPrototype");
            }

            ////need to perform runtime switch so that prototype can be overwritten to non-null
            expressions.Add(Expression.Assign(ExpressionFactory.Property(obj, "Prototype"), Expression.Convert(prototypeExpr, typeof(ScriptObject))));

            // Members are set after the prototype, in the dictionary's enumeration order, and
            // their value expressions are built in that same order.
            foreach (string propName in _initVals.Keys)
            {
                if (propName != "Prototype")
                {
                    if (propName == "Class")
                    {
                        expressions.Add(Expression.Assign(ExpressionFactory.Property(obj, "Class"), Expression.Convert(_initVals[propName].GetExpression(compiler), typeof(string))));
                    }
                    else
                    {
                        expressions.Add(compiler.SetMember(propName, obj, _initVals[propName].GetExpression(compiler)));
                    }
                }
            }

            // Placing obj last makes it the value of the block.
            expressions.Add(obj);

            return Expression.Block(new[] { obj }, expressions);
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            Buffer keyBuffer = new Buffer();
            foreach (KeyValuePair<string, ExpressionNode> keyValuePair in _initVals)
            {
                keyBuffer.Append(string.Format("{0} : ", keyValuePair.Key));
                keyValuePair.Value.ToTScript(keyBuffer, context);
                keyBuffer.Append(", ");
            }
            if (_initVals.Count > 0)
            {
                keyBuffer.RemoveTrailingComma();
            }
            // Doubled braces in the format produce a literal { and }, e.g. { a : 1, b : 2 }; an
            // empty literal prints as '{  }', and Prototype and Class are printed like any other
            // key.
            buffer.Append(string.Format("{{ {0} }}", keyBuffer.ToString()));
        }
    }
}
