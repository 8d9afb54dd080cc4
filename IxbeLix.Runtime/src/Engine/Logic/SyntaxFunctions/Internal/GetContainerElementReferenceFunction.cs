/*
 * Compiles a reference to the root element of a state container, which is either the current
 * context container or the one given as the single argument.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal class GetContainerElementReferenceFunction : Function
    {
        public static Guid FunctionId = FunctionIds.GetContainerElementReference; 

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            IFunctionEvalInfo functionInfo = (IFunctionEvalInfo) targetInfo;

            Expression workingContainerExpr;
            // With no arguments, the reference is taken on the container the expression is being
            // evaluated in.
            if (functionInfo.Arguments.Count == 0)
            {
                workingContainerExpr = compileContext.ContextExpr;
            }
            else
            {
                // Single arg to this function is always the relative parent container.  Example: 
                //  GetContainerElementReference($MyCollection.Last()).MyTextBoxValue
                workingContainerExpr =
                    ExpressionBuilder.BuildFunctionArgument(compileContext, functionInfo.Arguments[0]);
            }

            return StateContainer.Expressions.GetRootElement(workingContainerExpr);
        }
    }
}
