/*
 * Exposes the current context container as a value. Read access returns the context container
 * itself, instrumented as a function argument. Use as an assignment target instead returns the
 * root element of that container, built through the function instrumentation.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal class GetContainerAsValueFunction : Function
    {
        public static Guid FunctionId = FunctionIds.GetContainerAsValueFunction; 

        public override Guid Id
        {
            get { return FunctionId; }
        }

        public override Expression BuildAssignmentTargetExpressionTree(IEvalInfo targetInfo,
                                                              FunctionCompileContext compileContext)
        {
            return ExpressionBuilder.InstrumentFunction(compileContext,targetInfo, GetType(),(info,cc) => StateContainer.Expressions.GetRootElement(cc.ContextExpr));
        }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            return ExpressionBuilder.InstrumentFunctionArgument(compileContext,targetInfo, default(LogicInfoArgument),compileContext.ContextExpr);
        }
    }
}
