using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic
{
	/// <summary>
	/// Runs a calculated field: its calculation is evaluated and written to the field's own
	/// element, which then keeps the values the calculation read as its dependencies.
	/// </summary>
	internal class ExecuteCalculatedFieldFunction : Function
	{
		public static Guid FunctionId = FunctionIds.Execute.Fields.ExecuteCalculatedFieldFunction;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var fieldInfo = (IFieldInfo)targetInfo;

			var element = StateContainer.Expressions.GetElement(compileContext.ContextExpr, fieldInfo.ElementOrdinal);
			var value = compileContext.BuildFunctionArgument(fieldInfo.CalculationEvalInfo);

			return Expression.Block(
				StateElementExpressions.SetValue(compileContext, element, value),
				TrueExpression);
		}
	}
}
