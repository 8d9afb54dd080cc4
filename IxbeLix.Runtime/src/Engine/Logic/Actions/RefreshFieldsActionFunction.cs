/*
 * Compiles a refresh-fields action into one refresh call over an array of state elements, with the
 * Recurse flag fixed at compile time, and then yields true.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;
using static IxbeLix.Runtime.Engine.State.StateRefresh.Expressions;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class RefreshFieldsActionFunction : Function
    {
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
        {
            var targetInfo = (IRefreshFieldsActionInfo)info;
            // Each target field is evaluated and converted at run time to IStateElement; a value
            // of another type fails that cast.
            Func<IEvalInfo, Expression> builder = targetField => Expression.Convert(ExpressionBuilder.BuildFunctionArgument(compileContext, targetField, LogicInfoArgument.RefreshFieldsAction_TargetField), typeof(IStateElement));
            // The array keeps the order of TargetFields; an empty list gives an empty array.
            NewArrayExpression targetArray = Expression.NewArrayInit(typeof(IStateElement), targetInfo.TargetFields.Select(builder));

            return Expression.Block(RefreshElements(compileContext, targetArray, targetInfo.Recurse), TrueExpression);
        }

        private static readonly Guid FunctionId = FunctionIds.RefreshFieldsActionFunction;
    }
}
