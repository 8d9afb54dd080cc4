/*
 * Finds, at run time, the ancestor context container that belongs to a given field.
 * BuildExpression registers the field info as a constant and emits a call to
 * GetMatchingContextContainer with the current container. That method searches the container's
 * parent contexts for the one whose element's info id equals the field's.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal class GetContextContainerFunction : Function
    {
        public static Guid FunctionId = FunctionIds.GetContextContainerFunction;

        public static class Expressions
        {
            private static readonly MethodInfo _getGetContextContainerMethodInfo =
                new Func<StateContainer, IFieldInfo, StateContainer>(GetMatchingContextContainer).Method;

            public static Expression GetContextContainer(FunctionCompileContext compileContext, IFieldInfo owner)
            {
                return ExpressionFactory.Call(_getGetContextContainerMethodInfo,
                                              new[] {compileContext.ContextExpr, compileContext.RegisterConstant(owner)});
            }
        }

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            IContextContainerEvalInfo contextContainerFunctionInfo = (IContextContainerEvalInfo) targetInfo;

            return Expressions.GetContextContainer(compileContext, contextContainerFunctionInfo.ContextOwnerInfo);
        }

        /// <summary>
        /// Exactly one parent context must match by InfoId; finding none raises an
        /// InvalidOperationException. More than one also does, because SingleOrDefault throws there
        /// and the catch replaces any exception from the search with the multiple-matches message.
        /// The matched context's ContextContainer is returned, not its element.
        /// </summary>
        public static StateContainer GetMatchingContextContainer(StateContainer forContainer, IFieldInfo owner)
        {
            IContainerContext containerContext;
            try {
                containerContext = forContainer.GetParentContexts().SingleOrDefault(ctx => ctx.Element.ElementInfo.InfoId == owner.InfoId);
            }
            catch (Exception) {
                throw new InvalidOperationException("Multiple matching contexts found for GetContextContainerFunction.");
            }
            if (containerContext == null) {
                throw new InvalidOperationException("No matching contexts found for GetContextContainerFunction.");
            }
            return containerContext.ContextContainer;
        }
    }
}
