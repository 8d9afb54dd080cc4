/*
 * Compiles a fire-notification action into a session-state call that adds either a multi-fire or a
 * single-fire notification, chosen at compile time, and then yields true. The call receives the
 * action's own element, the message as a string, the notification type and name as constants, an
 * optional associated field and optional user-value pairs. The pairs are compiled as two parallel
 * arrays: names are constants and values are evaluated at run time. MakeValuePairs zips these into
 * a dictionary through the MethodInfo cached in the nested Expressions class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using static IxbeLix.Runtime.Engine.State.StateContainer.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class FireNotificationActionFunction : Function
    {
        public static Guid FunctionId = FunctionIds.FireNotificationActionFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var targetInfoAs = (IFireNotificationActionInfo)targetInfo;
            // The container is the element at this info's ordinal in the running context, produced
            // by a lambda over the compile context and wrapped in instrumentation.
            Expression container = ExpressionBuilder.InstrumentFunctionArgument(compileContext, targetInfo, LogicInfoArgument.Element, (cc) => GetElement(cc.ContextExpr, ((IValueInfo)targetInfo).ElementOrdinal));
            Expression message = ExpressionBuilder.BuildFunctionArgument(compileContext, targetInfoAs.MessageEvalInfo, LogicInfoArgument.Message).EnsureCastToString();
            Expression notificationTypeExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, targetInfoAs, LogicInfoArgument.NotificationType, Expression.Constant(targetInfoAs.NotificationType));
            Expression contextNameExpr = Expression.Constant(targetInfoAs.Name);
            // Without an associated-field evaluation, a null IStateElement is passed.
            Expression associatedFieldExpr = Expression.Default(typeof(IStateElement));

            if (targetInfoAs.AssociatedFieldEvalInfo != null)
            {
                associatedFieldExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, targetInfoAs.AssociatedFieldEvalInfo, LogicInfoArgument.FireNotificationAction_AssociatedFieldReference);
            }

            Expression userValuePairs;

            if (targetInfoAs.UserValuePairs != null)
            {
                // Both arrays are projected from the same UserValuePairs sequence in the same
                // order, so names[i] pairs with values[i].
                userValuePairs = Expressions.MakeUserValuePairs(
                    Expression.NewArrayInit(
                        typeof(string),
                        targetInfoAs.UserValuePairs.Select(pair => Expression.Constant(pair.Name)).Cast<Expression>()),
                    Expression.NewArrayInit(
                        typeof(object),
                        targetInfoAs.UserValuePairs.Select(pair => ExpressionBuilder.BuildFunctionArgument(compileContext, pair.ValueEvalInfo).EnsureObjectResult())));
            }
            else
            {
                // With no pairs configured, a null dictionary is passed to the notification call.
                userValuePairs = Expression.Default(typeof(IDictionary<string, object>));
            }

            // IsAutoRetractable is passed only on the single-fire path; multi-fire takes no such
            // flag.
            Expression result = targetInfoAs.IsMultiFire
                    ? SessionState.Expressions.AddMultiFireNotification(compileContext, container, contextNameExpr, notificationTypeExpr, message, associatedFieldExpr, userValuePairs)
                    : SessionState.Expressions.AddSingleFireNotification(compileContext, container, contextNameExpr, notificationTypeExpr, message, associatedFieldExpr, userValuePairs, targetInfoAs.IsAutoRetractable);

            // Instruments the mode as the string "Multiple" or "Single" ahead of the add call.
            result = Expression.Block(
                ExpressionBuilder.InstrumentFunctionArgument(compileContext, targetInfoAs, LogicInfoArgument.NotificationMode, Expression.Constant(targetInfoAs.IsMultiFire ? "Multiple" : "Single")),
                result);

            return Expression.Block(result, TrueExpression);
        }

        /// <summary>
        /// Pairs names[i] with values[i]; for example, names {"a","b"} and values {1,2} give {a=1,
        /// b=2}. Dictionary.Add throws on a duplicate or null name. A values array shorter than
        /// names throws IndexOutOfRangeException, and extra values are ignored.
        /// </summary>
        public static IDictionary<string, object> MakeValuePairs(string[] names, object[] values)
        {
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            for ( int i = 0; i < names.Length; i++ )
            {
                pairs.Add(names[i], values[i]);
            }
            return pairs;
        }

        #region Expressions
        private static class Expressions
        {
            private static readonly MethodInfo _makeValuePairsMethodInfo;
            static Expressions()
            {
                // The MethodInfo is taken once from a delegate over MakeValuePairs and reused for
                // every compiled call.
                _makeValuePairsMethodInfo = ((Func<string[], object[], IDictionary<string, object>>)MakeValuePairs).GetMethodInfo();
            }

            public static Expression MakeUserValuePairs(Expression names, Expression values) => ExpressionFactory.Call(_makeValuePairsMethodInfo, names, values);
        }
        #endregion
    }
}
