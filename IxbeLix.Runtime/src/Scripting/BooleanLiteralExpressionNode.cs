/*
 * A true or false literal node that compiles to a constant typed as object and prints its value.
 */
using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Scripting
{
	internal class BooleanLiteralExpressionNode : ExpressionNode
	{
		private bool _val;
		public BooleanLiteralExpressionNode( bool val )
		{
			_val = val;
		}

		protected override bool AssignSourceLocation
		{
			get { return false; }
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			return Expression.Constant( _val, typeof( object ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// bool.ToString gives "True" or "False", with a capital first letter.
			buffer.Append( _val.ToString() );
		}
	}
}
