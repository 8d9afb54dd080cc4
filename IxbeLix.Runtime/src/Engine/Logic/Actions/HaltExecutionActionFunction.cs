/*
 * Compiles a halt action into a call to Execute, which writes a feedback message and then stops by
 * throwing. When all execution is halted, the session agenda is brought to idle and
 * HaltEngineException is thrown; otherwise HaltRuleSetException is thrown. haltAll is fixed as a
 * constant at compile time. Because Execute throws on both paths, the trailing TrueExpression only
 * gives the block a value.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;
using static IxbeLix.Runtime.Engine.State.StateContainer.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class HaltExecutionActionFunction : Function
    {
        public override Guid Id { get { return FunctionIds.HaltExecutionActionFunction; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var targetInfoAs = (IHaltExecutionActionInfo)targetInfo;

            Expression message = ExpressionBuilder.BuildFunctionArgument(compileContext, targetInfoAs.MessageEvalInfo, LogicInfoArgument.Message).EnsureCastToString();

            // The element at this info's ordinal serves as the action reference, and its element
            // id goes into the log message.
            Expression actionReference = GetElement(compileContext.ContextExpr, ((IValueInfo)targetInfo).ElementOrdinal);
            return Expression.Block(ExpressionBuilder.InstrumentFunctionArgument(compileContext, targetInfo, LogicInfoArgument.HaltAll, Expression.Constant(targetInfoAs.HaltAllExecution)), Expressions.HaltExecution(actionReference, targetInfoAs.HaltAllExecution, message, compileContext.EngineExpr, compileContext.FrameIdExpr), TrueExpression);
        }

        public static void Execute(IStateElement actionReference, bool haltAll, String message, RuleEngine engine, long frameId)
        {
            // The format string is chosen by haltAll, with the element id and the message as its
            // two arguments.
            string logMessage = string.Format(haltAll
                ? CommonMessages.SDKLogMessageHaltedEngine
                : CommonMessages.SDKLogMessageHaltedRuleset,
                actionReference.GetElementId(), message);
            engine.Instrument_TextFeedback(logMessage, frameId);
            if (haltAll)
            {
                // Only the halt-all path idles the agenda; a rule-set halt leaves the agenda as it
                // is.
                engine.SessionState.BringAgendaToIdle();
                throw new HaltEngineException(message);
            }
            throw new HaltRuleSetException(message);
        }

        #region Expressions
        public static class Expressions
        {
            private static readonly MethodInfo _getExecuteMethodInfo;
            static Expressions()
            {
                _getExecuteMethodInfo = ((Action<IStateElement, bool, String, RuleEngine, long>)Execute).GetMethodInfo();

            }
            /// <summary>
            /// haltAll is wrapped as a constant, so it is fixed in the compiled call.
            /// </summary>
            public static Expression HaltExecution(Expression element, bool haltAll, Expression message, Expression engine, Expression frameId) => ExpressionFactory.Call(_getExecuteMethodInfo, element, Expression.Constant(haltAll), message, engine, frameId);
        }
        #endregion
    }
}
