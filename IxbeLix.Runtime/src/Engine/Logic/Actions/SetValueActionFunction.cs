/*
 * Compiles a set-value action into a block with two locals. The target is resolved as an
 * assignment target and held as IAssignableElement. Assignment dependency tracking is then opened,
 * the value is evaluated and cast to the target's CLR type, tracking is closed with that value,
 * and the value is stored through IStateElement<T>. For StateContainer targets, auto rule sets for
 * the new container run after the store when the value is not null. The block yields
 * TrueExpression.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    #region Using Directives
    using System;
    using System.Linq.Expressions;

    using Compiler;
    using ImplicitCasting;
    using State;
    using State.Elements;
    using Repository;
    using Repository.Infos;
    #endregion

    /// <summary>
    /// Represents an action that sets the value of an element.
    /// </summary>
    internal class SetValueActionFunction : Function
    {
        #region Fields

        private static readonly Guid FunctionId = FunctionIds.SetValueActionFunction;

        #endregion

        #region Public Properties
        public override Guid Id { get { return FunctionId; } }
        #endregion

        #region Public Methods
        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var actionInfo = (ISetValueActionInfo) targetInfo;

            var actionValueInfo = actionInfo.ValueEvalInfo;
            var targetInfo2 = actionInfo.TargetEvalInfo;
            return BuildSetValueAction(compileContext, targetInfo2, actionValueInfo);
        }
        #endregion

        #region Private Methods
        public static Expression BuildSetValueAction(FunctionCompileContext compileContext, IEvalInfo targetEvalInfo, IEvalInfo valueEvalInfo)
        {
            // The target's result data type decides both the cast applied to the value and the
            // IStateElement<T> used for the typed store. For example, a target whose type maps to
            // string gives IStateElement<string>.
            var clrType = TypeUtils.ToCLRType(targetEvalInfo.ResultDataType, true);

            var elementType = typeof (IStateElement<>).MakeGenericType(clrType);

            // These parameters act as block locals because they are listed as the block's
            // variables. The target and value are therefore each evaluated once and then shared by
            // the dependency and store steps.
            var targetElementExpr = Expression.Parameter(typeof(IAssignableElement));
            var valueExpr = Expression.Parameter(clrType);

            var setVarTargetExpr = Expression.Assign(
                targetElementExpr,
                Expression.Convert(
                    ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(
                        compileContext,
                        targetEvalInfo,
                        LogicInfoArgument.Target),
                    typeof(IAssignableElement)));

            // Begin is placed before the value is evaluated, so evaluation of the value happens
            // between BeginAssignmentDependency and EndAssignmentDependency. End receives the
            // already computed value.
            var beginAssignmentDependencyExpr = AssignableElementExpressions.BeginAssignmentDependency(
                compileContext,
                targetElementExpr);

            var setVarValueExpr = Expression.Assign(
                valueExpr,
                ExpressionBuilder.BuildFunctionArgument(compileContext, valueEvalInfo, LogicInfoArgument.Value).EnsureCastTo(clrType));

            var endAssignmentDependencyExpr = AssignableElementExpressions.EndAssignmentDependency(
                compileContext,
                targetElementExpr,
                valueExpr);

            // The runtime target must implement IStateElement of clrType, or the Convert throws
            // InvalidCastException when the tree runs.
            var setValueExpr = StateElementExpressions.SetTypedValue(
                compileContext,
                Expression.Convert(targetElementExpr, elementType),
                valueExpr);

            // Avoid creating and initializing StateContainers for a null container
            // on Set Field Value actions when the field value is null (e.g. Set Field Value [Order.Address] = null.).
            if (clrType == typeof(StateContainer))
            {
                // The container rules receive the target element viewed as IStateElement and the
                // container that was just stored, so they run only after SetTypedValue.
                var rule = RuleEngine.Expressions.ExecuteNewContainerAutoRuleSets(
                    compileContext, Expression.Convert(targetElementExpr, typeof(IStateElement)), valueExpr);

                var condition = Expression.IfThen(
                    Expression.Not(ExpressionFactory.IsNull(valueExpr)), rule);

                return Expression.Block(
                    new[] { targetElementExpr, valueExpr },
                    setVarTargetExpr,
                    beginAssignmentDependencyExpr,
                    setVarValueExpr,
                    endAssignmentDependencyExpr,
                    setValueExpr,
                    condition,
                    TrueExpression);
            }

            // For targets other than StateContainer, the same five steps run in the same order,
            // without the rule step.
            return Expression.Block(
                   new[] { targetElementExpr, valueExpr },
                   setVarTargetExpr,
                   beginAssignmentDependencyExpr,
                   setVarValueExpr,
                   endAssignmentDependencyExpr,
                   setValueExpr,
                   TrueExpression);
        }
        #endregion
    }
}
